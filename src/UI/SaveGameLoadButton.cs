/*
 * Loads the selected save. The button can be pressed only when a save with a loadable version is
 * selected. A click offers a save prompt if a game is running, then fades out, and once the fade
 * completes it hands the save to GlobalManager.LoadGame.
 */
using UnityEngine.UI;

namespace UI
{
    public class SaveGameLoadButton : SelectorListenerButton<SaveGameMetadata>
    {
        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            m_button.interactable = ParentSelectedObject != null && ParentSelectedObject.IsLoadableVersion;
        }

        public override void OnClick()
        {
            base.OnClick();

            if (InGameManager.Instance)
            {
                InGameManager.Instance.PromptSave(DoLoad, "Load a game", "Load");
            }
            else
            {
                DoLoad(true);
            }
        }

        private void DoLoad(bool goOn)
        {
            if (goOn)
            {
                Fader.Instance.OnFadeOutComplete += OnFadeOutComplete;
                Fader.Instance.FadeOut();
            }
        }

        private void OnFadeOutComplete()
        {
            // Unsubscribes first so each click loads once, even if the fader raises the event
            // again later.
            Fader.Instance.OnFadeOutComplete -= OnFadeOutComplete;

            GlobalManager.Instance.LoadGame(ParentSelectedObject);
        }
    }
}
