/*
 * Writes a button label into the Text component on the same object: the configured base string,
 * followed by the first key bound to the configured player action in brackets. At runtime the text
 * is built once in Start. In the editor outside play mode, validation writes a preview that shows
 * a literal [A] whenever an action type is set, without looking up bindings. Subclasses extend
 * either path by overriding the string-taking methods and passing the edited text on to base.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Text))]
    public class ButtonTextDisplay : PeriodicBehavior
    {
        [Tooltip("The base text string to show.")]
        [SerializeField]
        [FormerlySerializedAs("Text")]
        private string m_text = "";

        [SerializeField]
        private PlayerActionType m_actionType;

        protected override void Start()
        {
            base.Start();
            RefreshText();
        }

        protected override void DoOnValidate()
        {
            base.DoOnValidate();

            if (!Application.isPlaying)
            {
                RefreshTextPlaceholder(m_text);
            }
        }

        protected void RefreshText()
        {
            RefreshText(m_text);
        }

        protected virtual void RefreshText(string text)
        {
            Text textComponent = GetComponent<Text>();
            
            KeyCode binding = PlayerActions.Instance.GetFirstBinding(m_actionType);
            // KeyCode.None means the action has no binding, and then no bracket is added; e.g.
            // "Pause" with Space bound becomes "Pause [Space]".
            if (binding != KeyCode.None)
            {
                text += $" [{binding}]";
            }
            
            textComponent.text = text;
        }

        protected virtual void RefreshTextPlaceholder(string text)
        {
            Text textComponent = GetComponent<Text>();

            if (m_actionType != PlayerActionType.None)
            {
                text += $" [A]";
            }
            
            textComponent.text = text;
        }
    }
}
