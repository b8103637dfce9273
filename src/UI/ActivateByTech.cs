/*
 * Keeps one target object active only while the selected company has one configured technology,
 * checking again on selection change and on each technology change the company raises.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI
{
    public class ActivateByTech : SelectorListenerBehavior<Company>
    {
        [SerializeField]
        private GameObject m_target;

        [SerializeField]
        private TechnologyData m_tech;

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            Refresh();
        }

        protected override void SubscribeEvents(Company target)
        {
            base.SubscribeEvents(target);
            target.OnTechnologyChanged += OnTechChanged;
        }

        protected override void UnsubscribeEvents(Company target)
        {
            base.UnsubscribeEvents(target);
            target.OnTechnologyChanged -= OnTechChanged;
        }

        private void OnTechChanged(Company arg1, TechnologyChangedEventData arg2)
        {
            Refresh();
        }

        private void Refresh()
        {
            // With no company selected the target is deactivated and HasTechnology is not called.
            m_target.SetActive(ParentSelectedObject != null && ParentSelectedObject.HasTechnology(m_tech));
        }
    }
}
