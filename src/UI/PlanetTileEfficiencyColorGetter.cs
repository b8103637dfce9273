/*
 * Tints the sibling Graphic with the color of the selected tile's efficiency level, and reads it
 * only when the selection changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Graphic))]
    public class PlanetTileEfficiencyColorGetter : SelectorListenerBehavior<PlanetTile>
    {
        private Graphic m_graphic;

        protected override void Awake()
        {
            base.Awake();

            m_graphic = GetComponent<Graphic>();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            // With no tile selected, the color of EfficiencyLevel.Zero is used, so the graphic
            // never keeps a stale tint.
            if (ParentSelectedObject == null)
            {
                m_graphic.color = EfficiencyLevel.Zero.Color;
            }
            else
            {
                m_graphic.color = ParentSelectedObject.Efficiency.Color;
            }
        }
    }
}
