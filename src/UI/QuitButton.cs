/*
 * Quits either to the menu or to the desktop, according to Mode. While a game is running it first
 * lets InGameManager prompt to save and goes on only if the callback receives true. With no game
 * running it goes on at once.
 */
using UnityEngine;

namespace UI
{
    public class QuitButton : BaseButton
    {
        public QuitMode Mode;

        public override void OnClick()
        {
            base.OnClick();

            if (InGameManager.Instance)
            {
                InGameManager.Instance.PromptSave(OnQuitCallback, "Quit the game", "Quit");
            }
            else
            {
                OnQuitCallback(true);
            }
        }

        private void OnQuitCallback(bool goOn)
        {
            if (!goOn)
            {
                return;
            }

            switch (Mode)
            {
                case QuitMode.ToMenu:
                    // Subscribes before fading so the menu loads only once the fade-out finishes.
                    // The handler removes itself, so a later fade does not load the menu again.
                    Fader.Instance.OnFadeOutComplete += OnFadeOutComplete;
                    Fader.Instance.FadeOut();
                    break;
                case QuitMode.ToDesktop:
                    Application.Quit();
                    break;
            }
        }

        private void OnFadeOutComplete()
        {
            Fader.Instance.OnFadeOutComplete -= OnFadeOutComplete;
            GlobalManager.Instance.LoadMenu();
            Fader.Instance.FadeIn();
        }

        public enum QuitMode
        {
            ToMenu,
            ToDesktop,
        }
    }
}
