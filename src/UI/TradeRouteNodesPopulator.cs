/*
 * Fills a Populator with one TradeRouteNodeDisplay per node of the selected trade route. It
 * rebuilds the whole list when the selected route changes and whenever that route raises its nodes
 * changed event.
 */
using System.ComponentModel;
using UnityEngine;

namespace UI
{
    [RequireComponent(typeof (Populator))]
    public class TradeRouteNodesPopulator : SelectorListenerBehavior<TradeRoute>
    {
        [SerializeField]
        private Populator m_populator;

        #region Events

        /// <summary>
        /// Paired with UnsubscribeEvents, so only the route currently being followed can trigger a
        /// rebuild.
        /// </summary>
        protected override void SubscribeEvents(TradeRoute target)
        {
            base.SubscribeEvents(target);
            target.OnNodesChanged += this.OnNodesChanged;
        }

        protected override void UnsubscribeEvents(TradeRoute target)
        {
            base.UnsubscribeEvents(target);
            target.OnNodesChanged -= this.OnNodesChanged;
        }

        /// <summary>
        /// Any kind of list change leads to a full rebuild; the change arguments are not looked at.
        /// </summary>
        private void OnNodesChanged(TradeRoute sender, ListChangedEventArgs args)
        {
            Repopulate();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            Repopulate();
        }

        #endregion

        /// <summary>
        /// Every display is produced between BeginPopulate and FinishPopulate; with no selected
        /// route, nothing is activated between the two calls.
        /// </summary>
        private void Repopulate()
        {
            m_populator.BeginPopulate();
            if (this.ParentSelectedObject != null)
            {
                foreach (TradeRouteNode data in this.ParentSelectedObject)
                {
                    TradeRouteNodeDisplay display = m_populator.ActivateOrClone<TradeRouteNodeDisplay>();
                    display.SelectedObject = data;
                }
            }

            m_populator.FinishPopulate();
        }
    }
}
