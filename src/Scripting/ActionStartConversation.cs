using UnityEngine;

namespace Scripting
{
    /// <summary>
    /// This action triggers a conversation to start.
    /// </summary>
    [CreateAssetMenu(menuName = "Actions/Start Conversation")]
    public class ActionStartConversation : BaseAction
    {
        [Tooltip("The conversation to fire.")]
        public ConversationData Conversation;

        /// <summary>
        /// Conversation must be set in the asset; it is passed on without checks.
        /// </summary>
        public override void Fire()
        {
            ConversationManager.Instance.StartConversation(this.Conversation);
        }
    }
}
