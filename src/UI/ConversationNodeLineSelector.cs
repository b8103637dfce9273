/*
 * Concrete selector for a ConversationNodeLine, with all behavior inherited.
 */
namespace UI
{
    public class ConversationNodeLineSelector : SelectorBehavior<ConversationNodeLine>
    {

    }
}
