/*
 * Writes the selected conversation line's text into the Text component on the same object, or
 * clears it when the line is not valid.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ConversationNodeLineTextDisplay : SelectorListenerBehavior<ConversationNodeLine>
    {
        private Text m_text;

        protected override void Awake()
        {
            base.Awake();
            m_text = GetComponent<Text>();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            
            // Validity is tested here instead of null, matching the conversation selectors, which
            // pass an empty line rather than null.
            m_text.text = ParentSelectedObject.IsValid ? ParentSelectedObject.Text : "";
        }
    }
}
