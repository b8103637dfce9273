/*
 * Tracks whichever ConversationManager is the singleton instance. Each time the instance changes,
 * the start and end handlers move from the old manager to the new one, and the selection is reset
 * from the new manager's active list. Registration starts in Start and is undone in OnDestroy.
 */
namespace UI
{
    /// <summary>
    /// Selects a conversation of the ConversationManager: each one as it starts, the manager's
    /// active one as the manager is set, and the next active one, or none, as one ends.
    /// </summary>
    public class ActiveConversationSelector : SelectorBehavior<Conversation>
    {
        private ConversationManager m_registeredInstance;

        protected override void Start()
        {
            base.Start();

            // RegisterInstanceSet calls the handler right away with the current instance, so a
            // manager that already exists is hooked up here.
            ConversationManager.RegisterInstanceSet(OnConversationManagerInstanceSet);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            ConversationManager.UnregisterInstanceSet(OnConversationManagerInstanceSet);
        }

        private void OnConversationManagerInstanceSet(ConversationManager instance)
        {
            // Unhooking the old manager first means that when the instance changes, for example
            // from one manager to another or to null, its handlers are never left attached twice.
            if (m_registeredInstance)
            {
                m_registeredInstance.OnConversationStarted -= OnConversationStarted;
                m_registeredInstance.OnConversationEnded -= OnConversationEnded;
            }

            m_registeredInstance = instance;

            if (m_registeredInstance)
            {
                m_registeredInstance.OnConversationStarted += OnConversationStarted;
                m_registeredInstance.OnConversationEnded += OnConversationEnded;
            }

            SelectActiveConversation();
        }

        private void OnConversationStarted(ConversationManager manager, Conversation conversation)
        {
            SelectedObject = conversation;
        }

        private void OnConversationEnded(ConversationManager manager, Conversation conversation)
        {
            SelectActiveConversation();
        }

        private void SelectActiveConversation()
        {
            // The first entry in ActiveConversations is the one selected. With no manager or an
            // empty list, the selection becomes null.
            SelectedObject = m_registeredInstance && m_registeredInstance.ActiveConversations.Count > 0
                ? m_registeredInstance.ActiveConversations[0]
                : null;
        }
    }
}
