/*
 * Selectors that select their own GameObject's component of the matching type, an Inventory,
 * Planet, Spaceship or TradeRouteNode, in Awake. The selection is set after base.Awake runs and is
 * null when the GameObject has no such component.
 */
namespace UI
{
    public class SelectSelfInventory : SelectorBehavior<Inventory>
    {
        protected override void Awake()
        {
            base.Awake();

            SelectedObject = GetComponent<Inventory>();
        }
    }


    public class SelectSelfPlanet : SelectorBehavior<Planet>
    {
        protected override void Awake()
        {
            base.Awake();

            SelectedObject = GetComponent<Planet>();
        }
    }


    public class SelectSelfSpaceship : SelectorBehavior<Spaceship>
    {
        protected override void Awake()
        {
            base.Awake();

            SelectedObject = GetComponent<Spaceship>();
        }
    }


    public class SelectSelfTradeRouteNode : SelectorBehavior<TradeRouteNode>
    {
        protected override void Awake()
        {
            base.Awake();

            SelectedObject = GetComponent<TradeRouteNode>();
        }
    }
}
