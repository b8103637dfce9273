/*
 * Passes scroll events over this element on to CameraControl's NotifyScroll.
 */
using UnityEngine;

using UnityEngine.EventSystems;

public class PassThroughScroll : PeriodicBehavior, IScrollHandler
{
    public void OnScroll(PointerEventData eventData)
    {
        CameraControl.Instance.NotifyScroll(eventData);
    }
}
