/*
 * Selects the most recent line in the conversation history spoken by someone other than the
 * player, recomputing on selection change and after every advance.
 */
namespace UI
{
    public class ConversationLastNpcNodeLineSelector : ReselectorBehavior<Conversation, ConversationNodeLine>
    {
        protected override void SubscribeEvents(Conversation target)
        {
            base.SubscribeEvents(target);
            target.OnConversationAdvanced += OnConversationAdvanced;
        }

        protected override void UnsubscribeEvents(Conversation target)
        {
            base.UnsubscribeEvents(target);
            target.OnConversationAdvanced -= OnConversationAdvanced;
        }

        private void OnConversationAdvanced(Conversation conversation, ConversationEventArgs args)
        {
            UpdateSelection();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            UpdateSelection();
        }

        private void UpdateSelection()
        {
            if (ParentSelectedObject == null)
            {
                SelectedObject = new ConversationNodeLine();
                return;
            }

            // This empty default stays selected when no non-player line exists, including when the
            // history is empty.
            ConversationNodeLine lastNpcLine = new ConversationNodeLine();
            
            // Scans backward so the first match found is the newest; e.g. a history of NPC,
            // player, player picks index 0.
            for (int i = ParentSelectedObject.History.Count - 1; i >= 0; i--)
            {
                if (!ParentSelectedObject.History[i].Node.SpeakerIsPlayer)
                {
                    lastNpcLine = ParentSelectedObject.History[i];
                    break;
                }
            }

            SelectedObject = lastNpcLine;
        }
    }
}
