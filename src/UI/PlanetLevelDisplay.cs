/*
 * Shows the level of the selected Planet as text on the sibling Text component. The text refreshes
 * when the selection changes and when the current planet raises OnLevelChanged. The handler is
 * attached and detached in pairs, so a planet that is no longer selected stops updating this
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Text))]
    public class PlanetLevelDisplay : SelectorListenerBehavior<Planet>
    {
        protected override void SubscribeEvents(Planet target)
        {
            base.SubscribeEvents(target);

            target.OnLevelChanged += OnLevelChanged;
        }

        protected override void UnsubscribeEvents(Planet target)
        {
            base.UnsubscribeEvents(target);

            target.OnLevelChanged -= OnLevelChanged;
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            UpdateText();
        }

        private void OnLevelChanged(Planet sender, int newLevel)
        {
            UpdateText();
        }

        /// <summary>
        /// Writes an empty string when no planet is selected or it has been destroyed, since
        /// Unity's object test fails in both cases.
        /// </summary>
        private void UpdateText()
        {
            GetComponent<Text>().text = ParentSelectedObject
                ? ParentSelectedObject.Level.ToString()
                : "";
        }
    }
}
