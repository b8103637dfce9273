using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Wraps the Button on its own object: a click runs OnClick, which plays the optional click sound.
    /// </summary>
    public class BaseButton : PeriodicBehavior
    {
        [SerializeField]
        private AudioClip m_clickAudio;

        public Button Button { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            Button = GetComponent<Button>();
            Button.onClick.AddListener(OnClick);
        }

        public virtual void OnClick()
        {
            if (m_clickAudio)
            {
                GlobalManager.Instance.UiAudioSource.PlayOneShot(m_clickAudio);
            }
        }
    }
}
