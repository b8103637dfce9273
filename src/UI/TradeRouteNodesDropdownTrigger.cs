/*
 * Opens the shared trade route nodes dropdown for the selected route and resource when clicked.
 * The dropdown lists the route's nodes, preselects those whose goods policy list already holds the
 * resource, and shows a title chosen by the policy. While the dropdown is open, every selection
 * add or delete is written straight back to the node's policy. The handlers subscribed on click
 * are removed again when the dropdown reports it has closed. The trigger also keys its child
 * Hintable by resource and policy, and plays optional click and hover sounds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class TradeRouteNodesDropdownTrigger : SelectorListenerBehavior<TradeRoute, ResourceData>,
        IPointerClickHandler, IPointerEnterHandler
    {
        [SerializeField]
        private GoodsPolicy m_policy = GoodsPolicy.Export;
        [SerializeField]
        private RectTransform m_attachTo;
        [SerializeField]
        private AudioClip m_clickAudio;
        [SerializeField]
        private AudioClip m_hoverAudio;

        /// <summary>
        /// Only Import and Export have titles; any other policy value throws when the title is
        /// read.
        /// </summary>
        public string DropdownTitle
        {
            get
            {
                switch (m_policy)
                {
                    case GoodsPolicy.Import:
                        return "Import To";
                    case GoodsPolicy.Export:
                        return "Export From";
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Passes this object to Hide, so a dropdown opened from this trigger is closed when the
        /// trigger is disabled.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if (TradeRouteNodesDropdown.Instance)
            {
                TradeRouteNodesDropdown.Instance.Hide(this.gameObject);
            }
        }

        protected override void OnParentSelectedObjectChanged2()
        {
            base.OnParentSelectedObjectChanged2();
            Hintable h = this.GetComponentInChildren<Hintable>();
            if (h)
            {
                // Builds a key from the resource name, policy and "Trigger". For example, an asset
                // named Ore with Export gives "OreExportTrigger", and no resource with Import
                // gives "NullImportTrigger".
                h.Key = (this.ParentSelectedObject2 ? this.ParentSelectedObject2.name : "Null") + m_policy.ToString() + "Trigger";
            }
        }


        /// <summary>
        /// One static list is shared by all triggers and is cleared at the start of every click.
        /// </summary>
        private static List<TradeRouteNode> s_nodeBuffer = new List<TradeRouteNode>();
        public void OnPointerClick(PointerEventData eventData)
        {
            s_nodeBuffer.Clear();
            // Gathers the route's nodes that already carry the resource under this policy, for the
            // dropdown to show as its starting selection.
            foreach (TradeRouteNode node in this.ParentSelectedObject1)
            {
                if (node.GetPolicyList(m_policy).Contains(this.ParentSelectedObject2))
                {
                    s_nodeBuffer.Add(node);
                }
            }

            TradeRouteNodesDropdown.Instance.AttachTo(m_attachTo);
            TradeRouteNodesDropdown.Instance.Show(this.gameObject, this.ParentSelectedObject1, m_policy,
                this.ParentSelectedObject2, s_nodeBuffer, this.DropdownTitle);
            // These subscriptions are made on each click and removed only in OnDropdownClosed, so
            // the dropdown has to report closing before the next click subscribes again.
            TradeRouteNodesDropdown.Instance.OnSelectedNodesChanged += this.OnDropdownSelectionChanged;
            TradeRouteNodesDropdown.Instance.OnDropdownClosed += OnDropdownClosed;
            if (m_clickAudio)
            {
                GlobalManager.Instance.UiAudioSource.PlayOneShot(m_clickAudio);
            }
        }

        /// <summary>
        /// The handlers are removed from the sender, which is the dropdown instance that was
        /// subscribed to.
        /// </summary>
        private void OnDropdownClosed(TradeRouteNodesDropdown sender)
        {
            sender.OnSelectedNodesChanged -= this.OnDropdownSelectionChanged;
            sender.OnDropdownClosed -= OnDropdownClosed;
        }

        private void OnDropdownSelectionChanged(TradeRouteNodesDropdown sender,
            TradeRouteNodesDropdown.ChangedArgs args)
        {
            // Only single additions and deletions change policy; other list change types, such as
            // a reset, are ignored here.
            if (args.Operation == System.ComponentModel.ListChangedType.ItemAdded)
            {
                args.Node.AddToPolicy(m_policy, this.ParentSelectedObject2);
            }
            else if (args.Operation == System.ComponentModel.ListChangedType.ItemDeleted)
            {
                args.Node.RemoveFromPolicy(m_policy, this.ParentSelectedObject2);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (m_hoverAudio)
            {
                GlobalManager.Instance.UiAudioSource.PlayOneShot(m_hoverAudio);
            }
        }
    }
}
