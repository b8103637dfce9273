namespace UI
{
    /// <summary>
    /// Selector at the root of a route-stop row; the row's children show the stop.
    /// </summary>
    public class TradeRouteNodeDisplay : SelectorBehavior<TradeRouteNode>
    {
    }
}
