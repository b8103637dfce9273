/*
 * Opens the load menu in save mode and hides the pause menu if there is one; without a load menu
 * instance the click does nothing more.
 */
using UnityEngine;

namespace UI
{
    public class SaveButton : BaseButton
    {
        public override void OnClick()
        {
            base.OnClick();

            if (LoadMenu.Instance)
            {
                LoadMenu.Instance.Show(LoadMenuMode.Save);
                if (PauseMenu.Instance)
                {
                    PauseMenu.Instance.Hide(); 
                }
            }
        }
    }
}
