/*
 * Marks autosaves: the sibling Text reads "Autosave" for a selected save of type Autosave and
 * stays empty for any other type or no selection.
 */
using System;
using UnityEngine.UI;

namespace UI
{
    public class SaveGameMetadataSaveTypeLabel : SelectorListenerBehavior<SaveGameMetadata>
    {
        private Text m_text;

        protected override void Awake()
        {
            base.Awake();

            // Cached once here and reused on every selection change.
            m_text = GetComponent<Text>();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            if (ParentSelectedObject != null)
            {
                m_text.text = ParentSelectedObject.Type == SaveType.Autosave ? "Autosave" : "";
            }
            else
            {
                m_text.text = "";
            }
        }
    }
}
