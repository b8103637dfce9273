using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Popup listing a route's stops as toggles (rows of m_populator) and keeping the set of
    /// selected stops; the trigger that opened it turns selection changes into policy changes.
    /// </summary>
    public class TradeRouteNodesDropdown : Window<TradeRouteNodesDropdown>
    {
        public struct ChangedArgs
        {
            public ListChangedType Operation;
            public TradeRouteNode Node;
        }

        [SerializeField]
        private Populator m_populator;

        [SerializeField]
        private Text m_title;

        private GameObject m_owner;
        private bool m_isOpen;
        private List<TradeRouteNode> m_selectedNodes = new List<TradeRouteNode>();

        public event Action<TradeRouteNodesDropdown, ChangedArgs> OnSelectedNodesChanged;
        public event Action<TradeRouteNodesDropdown> OnDropdownClosed;

        public void AttachTo(RectTransform anchor)
        {
            transform.position = anchor.position;
        }

        public void Show(GameObject owner, TradeRoute route, GoodsPolicy policy, ResourceData resource,
            IEnumerable<TradeRouteNode> selectedNodes, string title)
        {
            // Closing first tells the previous opener (or this one, opening again) to unsubscribe.
            Hide();
            m_owner = owner;
            m_isOpen = true;
            // Copied, because the caller reuses its list.
            m_selectedNodes.Clear();
            m_selectedNodes.AddRange(selectedNodes);
            m_title.text = title;
            Show();

            m_populator.BeginPopulate();
            foreach (TradeRouteNode node in route)
            {
                m_populator.ActivateOrClone<TradeRouteNodesDropdownNodeToggle>().SelectedObject = node;
            }
            m_populator.FinishPopulate();
            RaiseChanged(ListChangedType.Reset, null);
        }

        /// <summary>
        /// Closes only if owner opened the dropdown.
        /// </summary>
        public void Hide(GameObject owner)
        {
            if (m_isOpen && owner == m_owner)
            {
                Hide();
            }
        }

        public override void Hide()
        {
            base.Hide();
            if (m_isOpen)
            {
                m_isOpen = false;
                m_owner = null;
                if (OnDropdownClosed != null)
                {
                    OnDropdownClosed(this);
                }
            }
        }

        public bool IsSelected(TradeRouteNode node)
        {
            return m_selectedNodes.Contains(node);
        }

        public void AddSelectedNode(TradeRouteNode node)
        {
            if (!m_selectedNodes.Contains(node))
            {
                m_selectedNodes.Add(node);
                RaiseChanged(ListChangedType.ItemAdded, node);
            }
        }

        public void RemoveSelectedNode(TradeRouteNode node)
        {
            if (m_selectedNodes.Remove(node))
            {
                RaiseChanged(ListChangedType.ItemDeleted, node);
            }
        }

        private void RaiseChanged(ListChangedType operation, TradeRouteNode node)
        {
            if (OnSelectedNodesChanged != null)
            {
                OnSelectedNodesChanged(this, new ChangedArgs { Operation = operation, Node = node });
            }
        }
    }
}
