/*
 * Shows the selected company's money through a configurable format string, refreshing on selection
 * change and on each money event.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI
{
    public class CompanyMoneyDisplay : SelectorListenerBehavior<Company>
    {
        private Text m_text;
        /// <summary>
        /// Composite format applied to the money value. The default groups thousands, so 1234567
        /// shows as 1,234,567 under a culture that uses commas, and 0 still shows as 0.
        /// </summary>
        public string FormatString = "{0:#,##0}";

        protected override void Awake()
        {
            base.Awake();
            m_text = GetComponent<Text>();
        }
        
        protected override void SubscribeEvents(Company target)
        {
            base.SubscribeEvents(target);

            target.OnMoneyChanged += OnMoneyChanged;
        }

        protected override void UnsubscribeEvents(Company target)
        {
            base.UnsubscribeEvents(target);

            target.OnMoneyChanged -= OnMoneyChanged;
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            UpdateText();
        }

        private void OnMoneyChanged(Company sender, PeriodicInt amount)
        {
            UpdateText();
        }

        private void UpdateText()
        {
            // Unity's boolean conversion treats a destroyed company the same as no company, and
            // both show 0.
            m_text.text = string.Format(FormatString, ParentSelectedObject ? ParentSelectedObject.Money : 0);
        }
    }
}
