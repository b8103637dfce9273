/*
 * Shows the selected Spaceship's capacity on the sibling Text, updating when the selection changes
 * and when the ship raises OnCapacityChanged. With no ship selected it shows "0".
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ShipCapacityDisplay : SelectorListenerBehavior<Spaceship>
    {
        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            UpdateText();
        }

        protected override void SubscribeEvents(Spaceship target)
        {
            base.SubscribeEvents(target);

            target.OnCapacityChanged += OnCapacityChanged;
        }

        protected override void UnsubscribeEvents(Spaceship target)
        {
            base.UnsubscribeEvents(target);

            target.OnCapacityChanged -= OnCapacityChanged;
        }

        private void OnCapacityChanged(Spaceship sender, int capacity)
        {
            UpdateText();
        }

        /// <summary>
        /// Reads Capacity from the ship instead of using the event argument, so both triggers go
        /// through this one path.
        /// </summary>
        private void UpdateText()
        {
            GetComponent<Text>().text = ParentSelectedObject == null
                ? "0"
                : ParentSelectedObject.Capacity.ToString();
        }
    }
}
