/*
 * Shows or hides each configured palette button according to whether the selected company owns
 * that button's prerequisite technology, and hides the whole palette when no button is left
 * visible. Refresh runs when the selection changes and whenever the selected company reports a
 * technology change. The technology handler is attached in SubscribeEvents and detached in
 * UnsubscribeEvents on the same company.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ActionPalette : SelectorListenerBehavior<Company>
    {
        [Tooltip("Parent object containing the entire palette.")]
        [SerializeField]
        private GameObject m_parent;

        [SerializeField]
        private PaletteAction[] m_actions;

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            Refresh();
        }

        protected override void SubscribeEvents(Company target)
        {
            base.SubscribeEvents(target);
            target.OnTechnologyChanged += OnTechnologyChanged;
        }

        protected override void UnsubscribeEvents(Company target)
        {
            base.UnsubscribeEvents(target);
            target.OnTechnologyChanged -= OnTechnologyChanged;
        }

        private void OnTechnologyChanged(Company arg1, TechnologyChangedEventData arg2)
        {
            Refresh();
        }

        /// <summary>
        /// A button with no PrereqTechnology is visible whenever any company is selected. With
        /// nothing selected, every button and the parent are hidden. Example: three actions with
        /// only one unlocked leaves one active button and an active parent.
        /// </summary>
        private void Refresh()
        {
            bool anyButtonsVisible = false;

            foreach (PaletteAction paletteAction in m_actions)
            {
                bool visible = ParentSelectedObject != null &&
                               (paletteAction.PrereqTechnology == null ||
                                ParentSelectedObject.HasTechnology(paletteAction.PrereqTechnology)); 
                paletteAction.Button.gameObject.SetActive(visible);

                anyButtonsVisible |= visible;
            }

            m_parent.SetActive(anyButtonsVisible);
        }

        [Serializable]
        public class PaletteAction
        {
            public Button Button;
            [Tooltip("The technology that unlocks this button.")]
            public TechnologyData PrereqTechnology;
        }
    }
}
