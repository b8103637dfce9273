/*
 * Row for one save. When enabled, it shows either the save button or the load button according to
 * the LoadMenu's mode. It shows the delete button only while a save is selected.
 */
using UnityEngine;

namespace UI
{
    public class SaveGameDisplay : SelectorBehavior<SaveGameMetadata>
    {
        [SerializeField]
        private GameObject m_saveButton;

        [SerializeField]
        private GameObject m_loadButton;

        [SerializeField]
        private GameObject m_deleteButton;

        protected override void OnEnable()
        {
            base.OnEnable();

            m_saveButton.SetActive(LoadMenu.Instance.Mode == LoadMenuMode.Save); 
            m_loadButton.SetActive(LoadMenu.Instance.Mode == LoadMenuMode.Load); 
        }

        protected override void NotifySelectedObjectChanged(SaveGameMetadata selected)
        {
            base.NotifySelectedObjectChanged(selected);

            // A null selection is the new-save slot, which has nothing to delete.
            m_deleteButton.SetActive(selected != null);
        }
    }
}
