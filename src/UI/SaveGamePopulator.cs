/*
 * Populator that lists every available save as a SaveGameDisplay row. In save mode it adds a last
 * row with a null selection for a new save. It rebuilds when enabled and whenever SaveLoad reports
 * a change, and it listens only while enabled.
 */
using System.Linq;
using UnityEngine;

namespace UI
{
    public class SaveGamePopulator : Populator
    {
        protected override void OnEnable()
        {
            base.OnEnable();

            SaveLoad.OnAvailableSavesChanged += OnAvailableSavesChanged;

            Repopulate();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            SaveLoad.OnAvailableSavesChanged -= OnAvailableSavesChanged;
        }

        private void OnAvailableSavesChanged()
        {
            Repopulate();
        }

        private void Repopulate()
        {
            BeginPopulate();

            // Rows follow the descending order of the key from
            // SaveGameMetadata.LastSaveTimeLambda.
            foreach (var save in SaveLoad.AvailableSaves.OrderByDescending(SaveGameMetadata.LastSaveTimeLambda))
            {
                ActivateOrClone<SaveGameDisplay>().SelectedObject = save;
            }

            // The mode comes from the parent LoadMenu; without one, no new-save row is added.
            var loadMenu = GetComponentInParent<LoadMenu>();
            if (loadMenu != null && loadMenu.Mode == LoadMenuMode.Save)
            {
                ActivateOrClone<SaveGameDisplay>().SelectedObject = null;
            }

            FinishPopulate();
        }
    }
}
