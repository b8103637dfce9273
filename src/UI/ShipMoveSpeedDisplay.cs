/*
 * Shows the selected Spaceship's speed in Gm/hr on the sibling Text, updating on a selection
 * change and on the ship's OnMoveSpeedChanged event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ShipMoveSpeedDisplay : SelectorListenerBehavior<Spaceship>
    {
        /// <summary>
        /// Factor that turns the ship's Speed into the displayed figure.
        /// </summary>
        private const float m_unityToGm = 50f;

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            UpdateText();
        }

        protected override void SubscribeEvents(Spaceship target)
        {
            base.SubscribeEvents(target);

            target.OnMoveSpeedChanged += OnMoveSpeedChanged;
        }

        protected override void UnsubscribeEvents(Spaceship target)
        {
            base.UnsubscribeEvents(target);

            target.OnMoveSpeedChanged -= OnMoveSpeedChanged;
        }

        private void OnMoveSpeedChanged(Spaceship sender, float speed)
        {
            UpdateText();
        }

        private void UpdateText()
        {
            // Multiplies by 50 and keeps one decimal, so a speed of 0.25 gives "12.5 Gm/hr". With
            // no ship selected the text is "0 Gm/hr".
            GetComponent<Text>().text = ParentSelectedObject == null
                ? "0 Gm/hr"
                : (m_unityToGm * ParentSelectedObject.Speed).ToString("#0.0") + " Gm/hr";
        }
    }
}
