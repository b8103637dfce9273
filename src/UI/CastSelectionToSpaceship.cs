/*
 * Re-exposes the parent's generic selection as a Spaceship, selecting null whenever the parent
 * selection is anything else.
 */
namespace UI
{
    public class CastSelectionToSpaceship : ReselectorBehavior<object, Spaceship>
    {
        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            SelectedObject = ParentSelectedObject as Spaceship;
        }
    }
}
