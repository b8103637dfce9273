using System.Collections;

using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FrontEndController : PeriodicBehavior {

    protected override void Start()
    {
        base.Start();
        StartCoroutine( StartFadeIn() );
    }

    private IEnumerator StartFadeIn()
    {
        // Fills the screen with this solid color before the first fade in.
        Fader.Instance.SetColor( new Color32( 35, 31, 32, 255 ) );
        Fader.Instance.ResetToOut();

        // Waits a frame, then a tenth of a second, before the fade starts.
        yield return null;
        yield return new WaitForSeconds( 0.1f );

        Fader.Instance.OnFadeInComplete += OnFadeInComplete;
        Fader.Instance.FadeIn();
    }

    private void OnFadeInComplete()
    {
        Fader.Instance.OnFadeInComplete -= OnFadeInComplete;

        Fader.Instance.SetColor( Color.black );

        StartCoroutine( ShowLogo() );
    }

    private IEnumerator ShowLogo()
    {
        float startTime = Time.unscaledTime;

        // We can't just wait for any key to be down, since some keys map to Mouse0.
        // When this occurs, anydown ends up skipping this animation completely.
        // So instead, we don't count as valid input until -after- we've started waiting for input.
        while( Time.unscaledTime - startTime < 1.5f && !Input.anyKeyDown )
        {
            yield return null;
        }

        Fader.Instance.OnFadeOutComplete += OnFadeOutComplete;
        Fader.Instance.FadeOut();
    }

    private void OnFadeOutComplete()
    {
        Fader.Instance.OnFadeOutComplete -= OnFadeOutComplete;
        // Runs on GlobalManager so the coroutine continues after this scene unloads.
        GlobalManager.Instance.StartCoroutine( SwitchToMain() );
    }

    private IEnumerator SwitchToMain()
    {
        yield return SceneManager.LoadSceneAsync( "MainMenu" );
        // Fades into the main menu once its scene has fully loaded.
        Fader.Instance.FadeIn();
    }
}
