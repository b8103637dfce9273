/*
 * Shows the selected save's long date and long time joined by a dash. It shows "[New Save]" when
 * the selection is null, which is the empty slot offered in save mode.
 */
using UnityEngine.UI;

namespace UI
{
    public class SaveGameMetadataSaveTimeLabel : SelectorListenerBehavior<SaveGameMetadata>
    {
        private Text m_text;

        protected override void Awake()
        {
            base.Awake();

            // Cached once, because the label is rewritten on every selection change.
            m_text = GetComponent<Text>();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            if (ParentSelectedObject != null)
            {
                m_text.text = ParentSelectedObject.LastSaveTime.ToLongDateString() + " — " + ParentSelectedObject.LastSaveTime.ToLongTimeString();
            }
            else
            {
                m_text.text = "[New Save]";
            }
        }
    }
}
