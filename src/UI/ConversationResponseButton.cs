using UnityEngine;

namespace UI
{
    /// <summary>
    /// The player's reply: shows the target while the current line is its node's last and the next
    /// node is the player's, and a click takes that reply.
    /// </summary>
    public class ConversationResponseButton : SelectorListenerButton<Conversation>
    {
        [SerializeField]
        private GameObject m_target;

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
            UpdateVisibility();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            bool reply = ParentSelectedObject != null
                && ParentSelectedObject.CurrentLine.IsValid
                && ParentSelectedObject.CurrentLine.IsLastLine
                && ParentSelectedObject.CurrentLine.NextNodeIsPlayerResponse;
            // The Button stays on an active object, listening; it only takes clicks while shown.
            m_button.interactable = reply;
            m_target.SetActive(reply);
        }

        public override void OnClick()
        {
            base.OnClick();
            ParentSelectedObject.AdvanceLine(ParentSelectedObject.CurrentLine);
        }
    }
}
