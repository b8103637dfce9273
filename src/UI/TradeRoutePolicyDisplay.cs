/*
 * Shows which node of the selected trade route carries the selected resource under one goods
 * policy, as a 1-based position. It follows the route's node policy changed event, and it
 * refreshes when the route or the resource selection changes. It shows an ellipsis when more than
 * one node matches, and nothing when none match or no route is selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof (Text))]
    public class TradeRoutePolicyDisplay : SelectorListenerBehavior<TradeRoute, ResourceData>
    {
        [SerializeField]
        private GoodsPolicy m_policy = GoodsPolicy.Export;

        /// <summary>
        /// Remembers the route whose event is hooked, so the handler can be removed from that same
        /// route after the selection moves on or the component is disabled.
        /// </summary>
        private TradeRoute m_subscribedRoute;

        protected override void DoOnValidate()
        {
            base.DoOnValidate();
            // In the editor, outside play mode, a placeholder "0" is shown so the label's layout
            // can be seen.
            if (!Application.isPlaying)
            {
                this.GetComponent<Text>().text = "0";
            }
        }

        protected override void OnParentSelectedObjectChanged1()
        {
            base.OnParentSelectedObjectChanged1();
            if (m_subscribedRoute != null)
            {
                m_subscribedRoute.OnNodePolicyChanged -= this.OnNodePolicyChanged;
            }

            m_subscribedRoute = this.ParentSelectedObject1;
            if (m_subscribedRoute != null)
            {
                m_subscribedRoute.OnNodePolicyChanged += this.OnNodePolicyChanged;
            }

            Refresh();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Re-subscribed when OnEnable finds the parent selector again.
            if (m_subscribedRoute != null)
            {
                m_subscribedRoute.OnNodePolicyChanged -= this.OnNodePolicyChanged;
                m_subscribedRoute = null;
            }
        }

        private void OnNodePolicyChanged(TradeRouteNode sender, GoodsPolicyChangedArgs args)
        {
            // Events for other policies or resources are ignored, so only relevant changes lead to
            // a refresh.
            if (args.Policy == m_policy && args.Resource == this.ParentSelectedObject2)
            {
                Refresh();
            }
        }

        protected override void OnParentSelectedObjectChanged2()
        {
            base.OnParentSelectedObjectChanged2();
            Refresh();
        }

        /// <summary>
        /// Scans the route's nodes in order and stops at a second match. Example: with nodes X, Y
        /// and Z where only Y matches, the label reads "2"; if X and Z both match, it reads "…".
        /// </summary>
        private void Refresh()
        {
            Text text = this.GetComponent<Text>();

            if (this.ParentSelectedObject1 == null)
            {
                text.text = "";
                return;
            }

            // Find node index
            int index = -1;
            for (int i = 0; i < this.ParentSelectedObject1.Nodes.Count; i++)
            {
                TradeRouteNode node = this.ParentSelectedObject1.Nodes[i];
                if (node.GetPolicyList(m_policy).Contains(this.ParentSelectedObject2))
                {
                    if (index >= 0)
                    {
                        // More than one, so only possible to show ...                            
                        text.text = "…";
                        return;
                    }

                    index = i;
                }
            }

            if (index < 0)
            {
                // No nodes, so nothing to show
                text.text = "";
                return;
            }

            // Single node found
            text.text = (index + 1).ToString();
        }
    }
}
