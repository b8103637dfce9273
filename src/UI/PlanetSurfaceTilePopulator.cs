/*
 * Builds one PlanetTileDisplay per tile of the selected PlanetSurface through the sibling
 * Populator, doing all the work between BeginPopulate and FinishPopulate.
 */
using UnityEngine;

namespace UI
{
    [RequireComponent(typeof(Populator))]
    public class PlanetSurfaceTilePopulator : SelectorListenerBehavior<Component>
    {
        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            var populator = GetComponent<Populator>();

            populator.BeginPopulate();

            // The selection is typed as Component, so any non-surface selection adds no tiles and
            // leaves an empty set between the two populate calls.
            var surface = ParentSelectedObject as PlanetSurface;
            if (surface != null)
            {
                // Rows run in the outer loop, so displays follow row-major order: a 3-wide surface
                // yields (0,0), (1,0), (2,0), then (0,1).
                for (var y = 0; y < surface.Height; y++)
                {
                    for (var x = 0; x < surface.Width; x++)
                    {
                        var tileDisplay = populator.ActivateOrClone<PlanetTileDisplay>();
                        
                        tileDisplay.SelectedObject = surface.GetTile(x, y);
                    }
                }                
            }

            populator.FinishPopulate();
        }
    }
}
