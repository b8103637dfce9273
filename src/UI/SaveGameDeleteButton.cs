/*
 * Deletes the selected save after confirmation. The button can be pressed only while a save is
 * selected. A click opens the confirm box with the save's time and date, and a positive answer
 * passes the save's filename to SaveLoad.DeleteSave.
 */
using UnityEngine.UI;

namespace UI
{
    public class SaveGameDeleteButton : SelectorListenerButton<SaveGameMetadata>
    {
        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            // Keeps the button disabled with no selection, because the click handler and DoDelete
            // read the selection without a null check.
            m_button.interactable = ParentSelectedObject != null;
        }

        public override void OnClick()
        {
            base.OnClick();

            ConfirmBoxWindow.Instance.OnBoxClosed += OnConfirmBoxClosed;
            ConfirmBoxWindow.Instance.Show(string.Format("Really delete the save from {0} on {1}?", ParentSelectedObject.LastSaveTime.ToLongTimeString(), ParentSelectedObject.LastSaveTime.ToLongDateString()), "Delete", "Cancel");
        }

        private void OnConfirmBoxClosed(bool obj)
        {
            if (obj)
            {
                DoDelete();
            }
        }

        private void DoDelete()
        {
            SaveLoad.DeleteSave(ParentSelectedObject.Filename);
        }
    }
}
