/*
 * Selector holding a Produceable, with no behavior beyond its generic base.
 */
namespace UI
{
    public class ProduceableDisplay : SelectorBehavior<Produceable>
    {}
}
