/*
 * Non-generic listener subclasses for Company, Planet and TechnologyData that add no behavior of
 * their own.
 */
namespace UI
{
	public class CompanySelectorListenerBehavior : SelectorListenerBehavior<Company>
	{}


	public class PlanetSelectorListenerBehavior : SelectorListenerBehavior<Planet>
	{}


	public class TechnologyDataSelectorListenerBehavior : SelectorListenerBehavior<TechnologyData>
	{}
}
