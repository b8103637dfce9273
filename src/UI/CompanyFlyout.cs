/*
 * Base for a company panel that slides in and out while a gradient pulses. Each frame, unscaled
 * time moves a pulse phase forward and eases the panel's pivot toward its target state. Subclasses
 * decide the target through ShouldBeExtended, and UpdateState, run on selection change or by
 * subclasses, stores that target and plays the flyout sound when it starts extending.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public abstract class CompanyFlyout : SelectorListenerBehavior<Company>
    {
        [SerializeField]
        private Graphic m_gradient;
        public float PulsePeriod = 2; // s
        private float m_pulseTimer = 0;

        [SerializeField]
        private RectTransform m_flyout;
        public float FlyoutTime = .5f; // s
        private float m_flyoutProgress = 0;
        private bool m_flyoutState = false;

        public AudioClip FlyoutClip;

        protected abstract bool ShouldBeExtended { get; }
        
        protected override void Update()
        {
            base.Update();

            // Unscaled time keeps the pulse and slide running even when the time scale is zero.
            m_pulseTimer += Time.unscaledDeltaTime / PulsePeriod;
            Color color = m_gradient.color;
            // Alpha follows a sine wave with one full cycle per PulsePeriod and ranges from 0 to
            // 0.5; a quarter period in gives sin(π/2)·0.25+0.25 = 0.5.
            color.a = Mathf.Sin(m_pulseTimer * Mathf.PI * 2) * 0.25f + 0.25f;
            m_gradient.color = color;

            if (m_flyoutState && m_flyoutProgress < 1)
            {
                // Progress moves at 1/FlyoutTime per second and is clamped to the 0..1 range, so
                // with FlyoutTime 0.5 a full slide takes half a second.
                m_flyoutProgress = Mathf.Clamp01(m_flyoutProgress + Time.unscaledDeltaTime / FlyoutTime);
            }
            else if (!m_flyoutState && m_flyoutProgress > 0)
            {
                m_flyoutProgress = Mathf.Clamp01(m_flyoutProgress - Time.unscaledDeltaTime / FlyoutTime);
            }

            {
                Vector2 pivot = m_flyout.pivot;
                // The panel moves by shifting its RectTransform pivot, derived from the eased
                // progress, rather than its position.
                pivot.x = Tween.EaseOutCubic(m_flyoutProgress, 1, 0);
                m_flyout.pivot = pivot;
            }
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            UpdateState();
        }

        protected void UpdateState()
        {
            bool shouldBeExtended = ShouldBeExtended;

            // The sound plays only on a change into the extended state, not on every call.
            if (m_flyoutState != shouldBeExtended)
            {
                if (shouldBeExtended && FlyoutClip)
                {
                    GlobalManager.Instance.UiAudioSource.PlayOneShot(FlyoutClip);
                }
                
                m_flyoutState = shouldBeExtended;
            }
        }
    }
}
