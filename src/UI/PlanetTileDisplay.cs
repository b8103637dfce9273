/*
 * Selector holding a PlanetTile, with no behavior beyond its generic base.
 */
namespace UI
{
    public class PlanetTileDisplay : SelectorBehavior<PlanetTile>
    { }
}
