/*
 * Passes pointer-down events up to the parent hierarchy, and clears the current selection when
 * clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FallbackCollider : PeriodicBehavior, IPointerClickHandler, IPointerDownHandler {
    public void OnPointerDown(PointerEventData eventData) {
        if(transform.parent) {
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerDownHandler);
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        Selectable.SelectedObject = null;
    }
}
