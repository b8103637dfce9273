/*
 * Drop target on a planet tile that accepts dragged Factory objects and moves the dropped factory
 * to the selected tile's position.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UI
{
    public class PlanetTileDraggedFactoryReceiver : SelectorListenerBehavior<PlanetTile>, IDragReceiver
    {
        public bool CanReceive(IDraggable dragged)
        {
            return dragged is Factory;
        }

        public void Drop(IDraggable draggable)
        {
            // Checks DragManager's current dragged object, not the draggable argument, and does
            // nothing when no tile is selected.
            if (ParentSelectedObject != null && CanReceive(DragManager.Instance.DraggedObject))
            {
                var droppedFactory = DragManager.Instance.DraggedObject as Factory;
                droppedFactory.MoveTo(ParentSelectedObject.Position);
            }
        }
    }
}
