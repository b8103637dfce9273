/*
 * Shows the selected ResourceData's Value on the sibling Text through FormatString; for example,
 * "{0} cr" with a value of 5 gives "5 cr". The text is empty when nothing is selected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Text))]
    public class ResourceDataValueDisplay : SelectorListenerBehavior<ResourceData>
    {
        public string FormatString = "{0}";

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            GetComponent<Text>().text = ParentSelectedObject
                ? string.Format(FormatString, ParentSelectedObject.Value)
                : "";
        }
    }
}
