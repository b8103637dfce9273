using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// A button that follows a parent selection; a click of the Button on its object runs OnClick.
    /// </summary>
    public class SelectorListenerButton<T> : SelectorListenerBehavior<T>
    {
        [SerializeField]
        private AudioClip m_clickAudio;

        protected Button m_button;

        protected override void Awake()
        {
            base.Awake();
            // Fetched in Awake, before OnEnable finds the parent, because selection callbacks
            // (and subclasses right after base.Awake) already use m_button.
            m_button = GetComponent<Button>();
            m_button.onClick.AddListener(OnClick);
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
