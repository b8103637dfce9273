/*
 * Shows how much of one tech level's resource the selected company holds. It reloads on selection
 * change and on resource events for that same level only.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Text))]
    public class CompanyTechResourceDisplay : SelectorListenerBehavior<Company>
    {
        [Tooltip("The tech level to display.")]
        [SerializeField]
        private int m_techLevel;

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            ReloadValue();
        }

        protected override void SubscribeEvents(Company target)
        {
            base.SubscribeEvents(target);
            target.OnTechResourceChanged += OnTechResourceChanged;
        }

        protected override void UnsubscribeEvents(Company target)
        {
            base.UnsubscribeEvents(target);
            target.OnTechResourceChanged -= OnTechResourceChanged;
        }

        private void OnTechResourceChanged(Company sender, TechResourceChangedEventData args)
        {
            // Events for other levels are ignored, so a display set to level 2 does not redraw
            // when level 1 changes.
            if (args.Level == m_techLevel)
            {
                ReloadValue();
            }
        }

        private void ReloadValue()
        {
            // GetComponent runs on every reload, and RequireComponent ensures the Text exists.
            // With no company selected the text is 0.
            GetComponent<Text>().text = (ParentSelectedObject != null
                ? ParentSelectedObject.GetTechResource(m_techLevel)
                : 0).ToString();
        }
    }
}
