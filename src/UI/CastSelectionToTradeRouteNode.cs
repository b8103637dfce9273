/*
 * Re-exposes the parent's generic selection as a TradeRouteNode, selecting null whenever the
 * parent selection is anything else.
 */
namespace UI
{
    public class CastSelectionToTradeRouteNode : ReselectorBehavior<object, TradeRouteNode>
    {
        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            SelectedObject = ParentSelectedObject as TradeRouteNode;
        }
    }
}
