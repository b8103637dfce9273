/*
 * Re-selects the current line of the selected conversation. It takes the new line straight from
 * each advance event and otherwise reads CurrentLine, and with no conversation it selects a new
 * empty ConversationNodeLine rather than null.
 */
namespace UI
{
    public class ConversationCurrentNodeLineSelector : ReselectorBehavior<Conversation, ConversationNodeLine>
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
            // Uses the line reported by the advance event instead of reading CurrentLine again.
            SelectedObject = args.NewLine;
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            SelectedObject = ParentSelectedObject != null
                ? ParentSelectedObject.CurrentLine
                : new ConversationNodeLine();
        }
    }
}
