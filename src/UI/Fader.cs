using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Full-screen cover: the alpha of the Image's colour is the covered amount (1 = out, 0 = clear).
    /// Fades run in unscaled time; each raises its event on the frame it ends.
    /// </summary>
    public class Fader : SingletonBehavior<Fader>
    {
        [SerializeField]
        private Image m_image;

        [SerializeField]
        private float m_fadeTime = 0.5f;

        private Color m_color = Color.black;
        private float m_amount;
        private float m_target;
        private bool m_isFading;

        public event Action OnFadeInComplete;
        public event Action OnFadeOutComplete;

        protected override void Awake()
        {
            base.Awake();
            Apply();
        }

        /// <summary>
        /// Keeps the current covered amount; only the colour changes.
        /// </summary>
        public void SetColor(Color color)
        {
            m_color = color;
            Apply();
        }

        public void ResetToOut()
        {
            m_amount = m_target = 1;
            m_isFading = false;
            Apply();
        }

        public void FadeIn()
        {
            m_target = 0;
            m_isFading = true;
        }

        public void FadeOut()
        {
            m_target = 1;
            m_isFading = true;
        }

        protected override void Update()
        {
            base.Update();
            if (!m_isFading)
            {
                return;
            }

            var step = Time.unscaledDeltaTime / m_fadeTime;
            m_amount = Mathf.MoveTowards(m_amount, m_target, step);
            Apply();
            if (m_amount == m_target)
            {
                m_isFading = false;
                var handler = m_target > 0 ? OnFadeOutComplete : OnFadeInComplete;
                if (handler != null)
                {
                    handler();
                }
            }
        }

        private void Apply()
        {
            var color = m_color;
            color.a = m_amount;
            m_image.color = color;
        }
    }
}
