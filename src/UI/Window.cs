using UnityEngine;

namespace UI
{
    /// <summary>
    /// A singleton window that shows and hides its content child. The window object itself stays
    /// active, so Instance stays valid while the window is hidden.
    /// </summary>
    public class Window<T> : SingletonBehavior<T> where T : Window<T>
    {
        [SerializeField]
        private GameObject m_content;

        public bool IsVisible
        {
            get { return m_content.activeSelf; }
        }

        protected override void Start()
        {
            base.Start();
            // Hidden in Start rather than Awake, so the content's children have had their Awake
            // (and subclasses can still look them up in Awake).
            Hide();
        }

        public virtual void Show()
        {
            m_content.SetActive(true);
        }

        public virtual void Hide()
        {
            m_content.SetActive(false);
        }

        public void Toggle()
        {
            if (IsVisible)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }
    }
}
