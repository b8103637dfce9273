/*
 * Saves the game into a new file, or over the selected save. Overwriting asks for confirmation
 * first and adds a warning when the save comes from another playthrough. It then deletes the old
 * file and writes a new one. A null selection saves at once. Every save shows a confirmation box
 * and then hides the load menu.
 */
using System;
using System.IO;
using UnityEngine.UI;

namespace UI
{
    public class SaveGameSaveButton : SelectorListenerButton<SaveGameMetadata>
    {
        public override void OnClick()
        {
            base.OnClick();

            if (ParentSelectedObject != null)
            {
                var message = string.Format("Overwrite the save from {0} on {1}?",
                    ParentSelectedObject.LastSaveTime.ToLongTimeString(),
                    ParentSelectedObject.LastSaveTime.ToLongDateString());
                // The IDs differ when the file was written during a different playthrough than the
                // one running now.
                if (ParentSelectedObject.PlaythroughId != InGameManager.Instance.PlaythroughId)
                {
                    message += "\n\nWARNING: That file is not from this playthrough.";
                }

                ConfirmBoxWindow.Instance.OnBoxClosed += OnConfirmBoxClosed;
                ConfirmBoxWindow.Instance.Show(message, "Overwrite", "Cancel");
            }
            else
            {
                DoNewSave();
            }
        }

        private void OnConfirmBoxClosed(bool obj)
        {
            if (obj)
            {
                DoOverwrite();
            }
        }

        private void DoOverwrite()
        {
            // The old file is removed first because the new save gets a fresh name built from the
            // current time, not the old filename.
            SaveLoad.DeleteSave(ParentSelectedObject.Filename);

            DoNewSave();
        }

        private void DoNewSave()
        {
            var now = DateTime.Now;
            // The playthrough ID comes first, then the zero-padded date and time; for example,
            // month 3, day 7 and 9:05:02 appear as _03_07 and 09_05_02.
            var filename = string.Format("{3} {0:0000}_{1:00}_{2:00} {4:00}_{5:00}_{6:00}", now.Year, now.Month,
                now.Day, InGameManager.Instance.PlaythroughId.ToString("N"), now.Hour, now.Minute, now.Second);
            // The built name has no dot, so ChangeExtension simply appends the save extension.
            SaveLoad.Save(Path.ChangeExtension(filename, SaveLoad.SaveGameExtension), SaveType.Manual);
            
            ConfirmBoxWindow.Instance.Show("The game was saved.", "OK", "");

            LoadMenu.Instance.Hide();
        }
    }
}
