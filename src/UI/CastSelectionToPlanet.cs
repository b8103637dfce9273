/*
 * Re-exposes a generic selection as a planet. A selected trade route node hands over its
 * PlanetProperty through SelectedProperty, and anything else is cast directly, giving null when it
 * is not a Planet.
 */
using UnityEngine;

namespace UI
{
    public class CastSelectionToPlanet : ReselectorBehavior<object, Planet>
    {
        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            TradeRouteNode node = ParentSelectedObject as TradeRouteNode;
            if (node != null)
            {
                SelectedProperty = node.PlanetProperty;
                return;
            }

            SelectedObject = ParentSelectedObject as Planet;
        }
    }
}
