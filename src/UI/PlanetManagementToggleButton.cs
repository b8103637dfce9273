/*
 * On click, runs the base click handling, then asks PlayerActions to toggle planet management.
 */
using UnityEngine;

namespace UI
{
    public class PlanetManagementToggleButton : BaseButton
    {
        public override void OnClick()
        {
            base.OnClick();

            PlayerActions.TogglePlanetManagement();
        }
    }
}
