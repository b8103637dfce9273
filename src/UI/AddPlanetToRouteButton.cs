/*
 * Passes the selected trade route node to PlayerActions.AddPlanetToRoute on click; a click with
 * nothing selected does nothing.
 */
namespace UI
{
    public class AddPlanetToRouteButton : SelectorListenerButton<TradeRouteNode>
    {
        public override void OnClick()
        {
            base.OnClick();

            if (ParentSelectedObject != null)
            {
                PlayerActions.AddPlanetToRoute(ParentSelectedObject);
            }
        }
    }
}
