/*
 * Re-exposes the parent's generic selection as a TradeRoute, selecting null whenever the parent
 * selection is anything else.
 */
namespace UI
{
    public class CastSelectionToTradeRoute : ReselectorBehavior<object, TradeRoute>
    {
        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            SelectedObject = ParentSelectedObject as TradeRoute;
        }
    }
}
