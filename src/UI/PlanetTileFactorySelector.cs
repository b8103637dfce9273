/*
 * Selects the Factory that stands on the parent-selected PlanetTile and toggles an optional
 * GameObject to show whether one is there. It holds at most one subscription to the OnFactoryMoved
 * event of the tile's surface. The subscription is made on enable and whenever the tile changes,
 * and it is removed on disable. Factory moves then update the selection without asking the surface
 * again.
 */
using UnityEngine;

namespace UI
{
    public class PlanetTileFactorySelector : ReselectorBehavior<PlanetTile, Factory>
    {
        [SerializeField]
        private GameObject m_enable;

        /// <summary>
        /// Surface whose OnFactoryMoved event is currently handled, or null when there is none.
        /// </summary>
        private PlanetSurface m_subscribedSurface;

        protected override void OnEnable()
        {
            base.OnEnable();

            SubscribeEvents(ParentSelectedObject?.Planet);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            UnsubscribeEvents();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            ReloadFactory();

            // Runs after ReloadFactory. It only resubscribes when the new tile belongs to a
            // different surface, because SubscribeEvents returns early for the same one.
            SubscribeEvents(ParentSelectedObject?.Planet);
        }

        private void ReloadFactory()
        {
            var selected = ParentSelectedObject;

            if (selected == null || selected.Planet == null)
            {
                SelectedObject = null;
            }
            else
            {
                SelectedObject = selected.Planet.GetFactoryAt(selected.Position);
            }

            if (m_enable != null)
            {
                m_enable.SetActive(SelectedObject != null);
            }
        }

        private void SubscribeEvents(PlanetSurface target)
        {
            // Returning on an identical target stops the handler from being added twice to the
            // same event.
            if (target == m_subscribedSurface)
            {
                return;
            }

            if (m_subscribedSurface != null)
            {
                UnsubscribeEvents();
            }

            if (target != null)
            {
                m_subscribedSurface = target;
                m_subscribedSurface.OnFactoryMoved += OnFactoryMoved;
            }
        }

        private void UnsubscribeEvents()
        {
            if (m_subscribedSurface != null)
            {
                m_subscribedSurface.OnFactoryMoved -= OnFactoryMoved;

                m_subscribedSurface = null;
            }
        }

        private void OnFactoryMoved(PlanetSurface sender, FactoryMovedEventArgs args)
        {
            // A factory arriving at this tile becomes the selection. A factory leaving this tile
            // clears the selection only if it is the one currently selected, so other factories'
            // moves leave it unchanged.
            if (args.NewPosition == ParentSelectedObject.Position)
            {
                SelectedObject = args.Factory;
            }
            else if (args.OldPosition == ParentSelectedObject.Position && SelectedObject == args.Factory)
            {
                SelectedObject = null;
            }

            if (m_enable != null)
            {
                m_enable.SetActive(SelectedObject != null);
            }
        }
    }
}
