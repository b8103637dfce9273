/*
 * Lets the player resume the continue save. The button is enabled only while SaveLoad reports a
 * continue file, and clicking fades the screen out and loads that file once the fade completes.
 */
namespace UI
{
    public class ContinueButton : BaseButton
    {
        private string m_continueGameFilename;
        
        protected override void OnEnable()
        {
            base.OnEnable();
            
            SaveLoad.OnAvailableSavesChanged += OnAvailableSavesChanged;
            // Called once directly so the button state is correct on enable without waiting for a
            // change event.
            OnAvailableSavesChanged();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            SaveLoad.OnAvailableSavesChanged -= OnAvailableSavesChanged;
        }

        private void OnAvailableSavesChanged()
        {
            m_continueGameFilename = SaveLoad.GetContinueGame();
            Button.interactable = !string.IsNullOrEmpty(m_continueGameFilename);
        }

        public override void OnClick()
        {
            base.OnClick();

            if (!string.IsNullOrEmpty(m_continueGameFilename))
            {
                // This subscription lasts for one fade, because OnFadeOutComplete removes itself
                // before loading the game.
                Fader.Instance.OnFadeOutComplete += OnFadeOutComplete;
                Fader.Instance.FadeOut();
            }
        }

        private void OnFadeOutComplete()
        {
            Fader.Instance.OnFadeOutComplete -= OnFadeOutComplete;
            GlobalManager.Instance.LoadGame(m_continueGameFilename);
        }
    }
}
