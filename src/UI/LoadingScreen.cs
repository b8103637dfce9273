using UnityEngine;

namespace UI
{
    /// <summary>
    /// Cover shown while scenes are swapped. VisibleAmount moves in unscaled time and lands exactly
    /// on 1 after Show and on 0 after Hide; the content is shown while it is above 0.
    /// </summary>
    public class LoadingScreen : SingletonBehavior<LoadingScreen>
    {
        [SerializeField]
        private CanvasGroup m_content;

        [SerializeField]
        private float m_transitionTime = 0.5f;

        private float m_target;

        public float VisibleAmount { get; private set; }

        public void Show()
        {
            m_target = 1;
        }

        public void Hide()
        {
            m_target = 0;
        }

        protected override void Update()
        {
            base.Update();
            var step = Time.unscaledDeltaTime / m_transitionTime;
            VisibleAmount = Mathf.MoveTowards(VisibleAmount, m_target, step);
            m_content.alpha = VisibleAmount;
            m_content.gameObject.SetActive(VisibleAmount > 0);
        }
    }
}
