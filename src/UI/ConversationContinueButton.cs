/*
 * Advances the selected conversation by one line on click; with no conversation selected the click
 * does nothing.
 */
namespace UI
{
    public class ConversationContinueButton : SelectorListenerButton<Conversation>
    {
        public override void OnClick()
        {
            base.OnClick();

            if (ParentSelectedObject != null)
            {
                ParentSelectedObject.AdvanceLine();
            }
        }
    }
}
