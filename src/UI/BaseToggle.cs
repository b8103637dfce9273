using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Companion of the Toggle on its object: plays the optional sound when the value changes,
    /// except for changes made through SetValueNoAudio.
    /// </summary>
    public class BaseToggle : PeriodicBehavior
    {
        [SerializeField]
        private AudioClip m_toggleAudio;

        private bool m_muted;

        protected override void Awake()
        {
            base.Awake();
            GetComponent<Toggle>().onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(bool value)
        {
            if (!m_muted && m_toggleAudio)
            {
                GlobalManager.Instance.UiAudioSource.PlayOneShot(m_toggleAudio);
            }
        }

        /// <summary>
        /// onValueChanged still fires. The Toggle is looked up here, so this also works on an
        /// inactive row whose Awake has not run yet.
        /// </summary>
        public void SetValueNoAudio(bool value)
        {
            m_muted = true;
            try
            {
                GetComponent<Toggle>().isOn = value;
            }
            finally
            {
                m_muted = false;
            }
        }
    }
}
