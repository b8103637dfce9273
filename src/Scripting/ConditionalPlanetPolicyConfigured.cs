/*
 * Reports true as soon as any trade route node of any planet that passes the filter lists the
 * chosen resource under the chosen goods policy. Planets are scanned in Planet.Instances order,
 * and a shared static buffer collects each planet's nodes before they are checked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripting
{
    [CreateAssetMenu(menuName = "Conditionals/Planet Policy Configured")]
    public class ConditionalPlanetPolicyConfigured : BaseConditional
    {
        /// <summary>
        /// When left null, every planet counts as passing the filter.
        /// </summary>
        public ConditionalSelectedPlanet PlanetFilter;
        public GoodsPolicy Policy;
        public ResourceData Resource;

        /// <summary>
        /// Static, so all instances share one list; it is cleared before each planet's nodes are
        /// gathered, which keeps only the current planet's nodes in it.
        /// </summary>
        private static List<TradeRouteNode> s_tradeRouteNodeBuffer = new List<TradeRouteNode>();
        public override bool Evaluate()
        {
            foreach (Planet planet in Planet.Instances)
            {
                if (PlanetFilter == null || PlanetFilter.Evaluate(planet))
                {
                    s_tradeRouteNodeBuffer.Clear();
                    TradeRouteNode.GetNodesForPlanet(planet, s_tradeRouteNodeBuffer);

                    foreach (TradeRouteNode node in s_tradeRouteNodeBuffer)
                    {
                        // One matching node is enough; the remaining planets are not examined.
                        if (node.GetPolicyList(this.Policy).Contains(this.Resource))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
