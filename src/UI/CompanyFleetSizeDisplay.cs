/*
 * Shows the selected company's fleet as size over capacity, e.g. 3/5. It refreshes on selection
 * change and on both fleet size and fleet cap events, whose handlers are attached and detached as
 * a pair.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CompanyFleetSizeDisplay : SelectorListenerBehavior<Company>
    {
        private Text m_text;

        protected override void Awake()
        {
            base.Awake();
            // Cached once here; UpdateText assumes a Text component exists on the same object.
            m_text = GetComponent<Text>();
        }

        protected override void SubscribeEvents(Company target)
        {
            base.SubscribeEvents(target);
            target.OnFleetSizeChanged += OnFleetChanged;
            target.OnFleetCapChanged += OnFleetCapChanged;
        }

        protected override void UnsubscribeEvents(Company target)
        {
            base.UnsubscribeEvents(target);
            target.OnFleetSizeChanged -= OnFleetChanged;
            target.OnFleetCapChanged -= OnFleetCapChanged;
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            UpdateText();
        }

        private void OnFleetChanged(Company sender, int amount)
        {
            UpdateText();
        }

        private void OnFleetCapChanged(Company sender, PeriodicInt amount)
        {
            UpdateText();
        }

        private void UpdateText()
        {
            // With no company selected the label reads 0/0 rather than being cleared.
            m_text.text = ParentSelectedObject != null
                ? $"{ParentSelectedObject.FleetSize}/{ParentSelectedObject.FleetCapacity}"
                : "0/0";
        }
    }
}
