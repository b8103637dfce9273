namespace UI
{
    /// <summary>
    /// Hands the global selection (Selectable.SelectedObject) to the panels below it. As a selector
    /// of Selectable it also serves listeners of object and Component.
    /// </summary>
    public class GlobalSelectionSelector : SelectorBehavior<Selectable>
    {
        protected override void Awake()
        {
            base.Awake();
            Selectable.OnSelectedObjectChanged += OnGlobalSelectedObjectChanged;
            SelectedObject = Selectable.SelectedObject;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Selectable.OnSelectedObjectChanged -= OnGlobalSelectedObjectChanged;
        }

        private void OnGlobalSelectedObjectChanged(Selectable selected)
        {
            SelectedObject = selected;
        }
    }
}
