// Stand-in for Unity's UnityEngine.UI.Selectable, Button and Toggle: pointer clicks drive onClick / isOn while interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // Active, enabled, interactable, and no CanvasGroup above forbids interaction.
        internal bool Usable(PointerEventData e) => e.button == PointerEventData.InputButton.Left && isActiveAndEnabled && m_Interactable
            && Array.TrueForAll(GetComponentsInParents(), g => g.interactable);
        CanvasGroup[] GetComponentsInParents()
        {
            var l = new System.Collections.Generic.List<CanvasGroup>();
            // Every CanvasGroup up to the root counts here, disabled ones too; Unity skips
            // disabled groups and stops climbing at one with ignoreParentGroups, which this stub
            // does not check.
            for (var t = transform; t != null; t = t.parent) l.AddRange(t.GetComponents<CanvasGroup>());
            return l.ToArray();
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        public void OnPointerClick(PointerEventData eventData) { if (Usable(eventData)) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
        public void OnPointerClick(PointerEventData eventData) { if (Usable(eventData)) isOn = !isOn; }
    }
}
