/*
 * Activates m_target while the globally selected Selectable is the parent-selected object or that
 * object's SelectableParent. It listens to the static Selectable.OnSelectedObjectChanged from
 * Awake until OnDestroy, so it keeps reacting while disabled. It also rechecks on every parent
 * selection change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ShowWhenSelected : SelectorListenerBehavior<Selectable>
    {
        [SerializeField]
        private GameObject m_target;

        protected override void Awake()
        {
            base.Awake();

            Selectable.OnSelectedObjectChanged += OnGlobalSelectedObjectChanged;

            UpdateVisibility();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Selectable.OnSelectedObjectChanged -= OnGlobalSelectedObjectChanged;
        }

        private void OnGlobalSelectedObjectChanged(Selectable obj)
        {
            UpdateVisibility();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            // With a null parent selection, the first clause holds only when nothing is globally
            // selected, so the target shows then; the second clause is guarded against null.
            var visible = Selectable.SelectedObject == ParentSelectedObject
                       || ParentSelectedObject != null && Selectable.SelectedObject == ParentSelectedObject.SelectableParent;

            m_target.SetActive(visible);
        }
    }
}
