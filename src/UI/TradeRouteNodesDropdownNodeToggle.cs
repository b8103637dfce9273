/*
 * Keeps one dropdown row's toggle in step with whether its node is selected in the parent
 * TradeRouteNodesDropdown. In one direction, the parent's selection events and changes to this
 * row's node refresh the toggle. In the other, user clicks on the toggle add the node to the
 * parent's selection or remove it. m_isChanging stops each direction from feeding back into the
 * other.
 */
using System.ComponentModel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class TradeRouteNodesDropdownNodeToggle : TradeRouteNodeDisplay
    {
        private TradeRouteNodesDropdown m_parent;
        /// <summary>
        /// Set while the toggle is being written or the parent is being updated; while it is set,
        /// toggle value callbacks do nothing.
        /// </summary>
        private bool m_isChanging = false;

        protected override void Awake()
        {
            base.Awake();
            m_parent = this.GetComponentInParent<TradeRouteNodesDropdown>();
            // The parent is looked up once at Awake, and this subscription is paired with the
            // removal in OnDestroy.
            m_parent.OnSelectedNodesChanged += this.OnParentSelectedNodesChanged;
            this.GetComponent<Toggle>().onValueChanged.AddListener(OnToggleValueChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_parent)
            {
                m_parent.OnSelectedNodesChanged -= this.OnParentSelectedNodesChanged;
            }
        }

        private void OnParentSelectedNodesChanged(TradeRouteNodesDropdown sender,
            TradeRouteNodesDropdown.ChangedArgs args)
        {
            // A reset can change any row, so every row refreshes; otherwise only the row whose
            // node was added or removed responds.
            if (args.Operation == ListChangedType.Reset || args.Node == this.SelectedObject)
            {
                RefreshToggleState();
            }
        }

        protected override void NotifySelectedObjectChanged(TradeRouteNode selected)
        {
            base.NotifySelectedObjectChanged(selected);
            RefreshToggleState();
        }

        private void RefreshToggleState()
        {
            // Adds a BaseToggle to this object if none exists, then writes its value without
            // playing a click sound.
            BaseToggle toggle = GameObjectUtility.GetOrAddComponent<BaseToggle>(gameObject);
            m_isChanging = true;
            try
            {
                // Shows unchecked when there is no parent, so the parent is only queried when one
                // exists.
                toggle.SetValueNoAudio(m_parent && m_parent.IsSelected(this.SelectedObject));
            }
            finally
            {
                m_isChanging = false;
            }
        }

        /// <summary>
        /// Turns the user's toggle state into an add or remove on the parent; those calls raise the
        /// parent's selection event, which leads back to RefreshToggleState.
        /// </summary>
        private void OnToggleValueChanged(bool value)
        {
            if (m_isChanging)
            {
                return;
            }

            m_isChanging = true;
            try
            {
                if (value)
                {
                    m_parent.AddSelectedNode(this.SelectedObject);
                }
                else
                {
                    m_parent.RemoveSelectedNode(this.SelectedObject);
                }
            }
            finally
            {
                m_isChanging = false;
            }
        }
    }
}
