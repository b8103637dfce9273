using UnityEngine;

namespace UI
{
    /// <summary>
    /// Holds the object being dragged. Whatever starts a drag calls BeginDrag; Drop hands it to the
    /// IDragReceiver on or above the target, which reads DraggedObject while it is still set.
    /// </summary>
    public class DragManager : SingletonBehavior<DragManager>
    {
        public IDraggable DraggedObject { get; private set; }

        public void BeginDrag(IDraggable dragged)
        {
            DraggedObject = dragged;
        }

        /// <summary>
        /// Ends the drag; returns whether a receiver took the dragged object.
        /// </summary>
        public bool Drop(GameObject target)
        {
            var receiver = target ? target.GetComponentInParent<IDragReceiver>() : null;
            var received = DraggedObject != null && receiver != null && receiver.CanReceive(DraggedObject);
            if (received)
            {
                receiver.Drop(DraggedObject);
            }
            EndDrag();
            return received;
        }

        public void EndDrag()
        {
            DraggedObject = null;
        }
    }
}
