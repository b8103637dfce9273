/*
 * Shows the selected company's income as a per-minute figure, reformatting it on selection change
 * and on each income rate event. In the editor, validation writes a fixed sample text into the
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CompanyIncomeRateDisplay : SelectorListenerBehavior<Company>
    {
        private Text m_text;

        protected override void Awake()
        {
            base.Awake();
            m_text = GetComponent<Text>();
        }

        protected override void DoOnValidate()
        {
            base.DoOnValidate();

            // Validation can run before Awake has cached the Text, so it is looked up here when
            // missing.
            if (m_text == null)
            {
                m_text = GetComponent<Text>();
            }
            m_text.text = "+0000 bits/min";
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            UpdateLabel();
        }

        protected override void SubscribeEvents(Company target)
        {
            base.SubscribeEvents(target);
            target.OnIncomeRateChanged += OnIncomeRateChanged;
        }

        protected override void UnsubscribeEvents(Company target)
        {
            base.UnsubscribeEvents(target);
            target.OnIncomeRateChanged -= OnIncomeRateChanged;
        }

        private void OnIncomeRateChanged(Company sender, float args)
        {
            UpdateLabel();
        }

        /// <summary>
        /// Example: 2.5 bits/s times 60 rounds to 150, which NumberBonus then formats. A missing
        /// company counts as a rate of 0.
        /// </summary>
        private void UpdateLabel()
        {
            // The income rate is in bits/s
            float incomeRate = (ParentSelectedObject != null
                ? ParentSelectedObject.IncomeRate
                : 0);
            // Multiply by 60 s/min to get bits/min
            m_text.text = $"{StringUtility.NumberBonus(Mathf.RoundToInt(incomeRate * 60))} bits/min";
        }
    }
}
