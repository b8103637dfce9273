/*
 * Lists the trade route nodes of the selected Planet, with one TradeRouteNodeDisplay per node
 * created through the sibling Populator. The list refreshes when the selection changes and when
 * the planet raises OnRouteNodesChanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    [RequireComponent(typeof(Populator))]
    public class PlanetTradeRoutesDisplay : SelectorListenerBehavior<Planet>
    {
        /// <summary>
        /// Static, so every instance reuses one list instead of allocating one per refresh. It is
        /// cleared before and after each use, so no node references remain between refreshes.
        /// </summary>
        private static List<TradeRouteNode> s_nodeBuffer = new List<TradeRouteNode>();

        protected override void SubscribeEvents(Planet target)
        {
            base.SubscribeEvents(target);

            target.OnRouteNodesChanged += OnRouteNodesChanged;
        }

        protected override void UnsubscribeEvents(Planet target)
        {
            base.UnsubscribeEvents(target);

            target.OnRouteNodesChanged -= OnRouteNodesChanged;
        }

        private void OnRouteNodesChanged(Planet sender)
        {
            Refresh();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            Refresh();
        }

        private void Refresh()
        {
            var populator = GetComponent<Populator>();

            populator.BeginPopulate();

            // With no planet selected, nothing is activated between BeginPopulate and
            // FinishPopulate, which leaves the list empty.
            if (ParentSelectedObject != null)
            {
                s_nodeBuffer.Clear();

                TradeRouteNode.GetNodesForPlanet(ParentSelectedObject, s_nodeBuffer);

                foreach (var node in s_nodeBuffer)
                {
                    var display = populator.ActivateOrClone<TradeRouteNodeDisplay>();

                    display.SelectedObject = node;
                }

                s_nodeBuffer.Clear();
            }

            populator.FinishPopulate();
        }
    }
}
