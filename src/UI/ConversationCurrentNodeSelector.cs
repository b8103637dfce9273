/*
 * Re-selects the node of the selected conversation's current line. On each advance it takes the
 * new line's node, on selection change it reads CurrentNode, and with no conversation it selects
 * null.
 */
namespace UI
{
    public class ConversationCurrentNodeSelector : ReselectorBehavior<Conversation, ConversationNodeData>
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
            // The node comes from the event's new line, so it changes together with the line
            // selectors on the same advance.
            SelectedObject = args.NewLine.Node;
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            SelectedObject = ParentSelectedObject != null ? ParentSelectedObject.CurrentNode : null;
        }
    }
}
