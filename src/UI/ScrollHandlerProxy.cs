using System;
using UnityEngine.EventSystems;

namespace UI
{
    /// <summary>
    /// Raises OnScrollEvent for scroll events on its object.
    /// </summary>
    public class ScrollHandlerProxy : PeriodicBehavior, IScrollHandler
    {
        public event Action<ScrollHandlerProxy, PointerEventData> OnScrollEvent;

        public void OnScroll(PointerEventData eventData)
        {
            if (OnScrollEvent != null)
            {
                OnScrollEvent(this, eventData);
            }
        }
    }
}
