/*
 * Selector holding a ResourceData, with no behavior beyond its generic base.
 */
namespace UI
{
    public class ResourceDisplay : SelectorBehavior<ResourceData>
    {}
}
