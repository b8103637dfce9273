/*
 * A yes/no box. Show fills the message and button labels and displays the window, and whichever
 * button is pressed hides it and reports true or false to the OnBoxClosed handlers. The negative
 * button is hidden when no negative text is given, leaving a single button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ConfirmBoxWindow : Window<ConfirmBoxWindow>
    {
        [SerializeField]
        private Text m_mainText;

        [SerializeField]
        private Button m_affirmButton;

        [SerializeField]
        private Button m_negativeButton;
        
        private Text m_affirmText;
        private Text m_negativeText;

        public event Action<bool> OnBoxClosed;

        protected override void Awake()
        {
            base.Awake();
            // Each button's label Text is looked up once among that button's children.
            m_affirmText = m_affirmButton.GetComponentInChildren<Text>();
            m_negativeText = m_negativeButton.GetComponentInChildren<Text>();
            
            m_affirmButton.onClick.AddListener(OnAffirmButtonClick);
            m_negativeButton.onClick.AddListener(OnNegativeButtonClick);
        }

        private void OnAffirmButtonClick()
        {
            Hide();

            // Handlers are copied and the event cleared before invoking, so each subscriber hears
            // one close only. A handler that subscribes again during the call is not invoked in
            // that same call.
            if (OnBoxClosed != null)
            {
                Action<bool> handlers = OnBoxClosed;
                OnBoxClosed = null;
                handlers(true);
            }
        }

        private void OnNegativeButtonClick()
        {
            Hide();

            if (OnBoxClosed != null)
            {
                Action<bool> handlers = OnBoxClosed;
                OnBoxClosed = null;
                handlers(false);
            }
        }

        public void Show(string text, string yesText, string noText = "")
        {
            m_mainText.text = text;
            m_affirmText.text = yesText;
            m_negativeText.text = noText;
            // Empty or null noText hides the negative button, e.g. Show("Saved", "OK").
            m_negativeButton.gameObject.SetActive(!string.IsNullOrEmpty(noText));
            Show();
        }
    }
}
