/*
 * Exercises the game's economy end to end. Every test begins with World.NewGame and then acts as
 * the player through clicks, keys, drags or direct calls on the company. It advances play with
 * World.Run or World.Frame and checks money, research points, inventories, planet levels,
 * generation weights, and the text and visibility of UI the test builds itself. Panels are
 * assembled under an inactive root and their serialized fields are filled through Host.SetField
 * before the root is activated, so the order build, wire, activate must be kept. Tests that click
 * or build panels end with World.AssertNoErrors, either directly or through Done.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using Steamworks;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class EconomyTests
	{
		static Company Company => InGameManager.Instance.PlayerCompany;
		static GlobalData Data => Assets.Global;
		/// <summary>
		/// First throws InvalidOperationException when no element has the name, so a renamed asset
		/// fails here at the lookup rather than at a later assert.
		/// </summary>
		static ResourceData Res(string name) => Data.AllResources.Elements.First(r => r.name == name);
		static TechnologyData Tech(string name) => Data.AllTechnology.Elements.First(t => t.name == name);
		/// <summary>
		/// Compares exactly what the label shows, so money is checked with its thousands separator,
		/// as in "1,000".
		/// </summary>
		static string Label(string name) => World.Find(name).GetComponent<Text>().text;

		/// <summary>
		/// A null parent leaves the object at the scene root. Passing false to SetParent keeps the
		/// object's default local position, rotation and scale instead of preserving its world
		/// pose.
		/// </summary>
		static T Ui<T>(string name, Transform parent) where T : Component
		{
			GameObject go = new GameObject(name);
			if (parent) go.transform.SetParent(parent, false);
			return go.AddComponent<T>();
		}

		// Panels are built under an inactive root so fields are set before Awake, as a scene loads.
		static Transform Inactive(string name, Transform parent = null)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			// For a null parent SetParent returns at once, since the object has no parent yet, so
			// the root stays at scene level.
			go.transform.SetParent(parent, false);
			return go.transform;
		}

		/// <summary>
		/// Builds an inactive root holding a GlobalSelectionSelector and a Planet child carrying
		/// CastSelectionToPlanet. Callers add displays under planet and then activate root, and the
		/// tests expect those displays to show whichever planet World.Click selects.
		/// </summary>
		static Transform Panel(string name, out Transform planet)
		{
			Transform root = Inactive(name);
			root.gameObject.AddComponent<GlobalSelectionSelector>();
			planet = Ui<CastSelectionToPlanet>("Planet", root).transform;
			return root;
		}

		// A scene's panels are older than its planets and go first at teardown; these are built later,
		// so the selection is cleared before the world goes.
		static void Done()
		{
			Selectable.SelectedObject = null;
			World.AssertNoErrors();
		}

		/// <summary>
		/// Adds one of each demanded resource. ToList copies the list first, so the loop is
		/// unaffected if adding to the inventory changes planet.Demands.
		/// </summary>
		static void Deliver(Planet planet)
		{
			foreach (ResourceData demand in planet.Demands.ToList()) planet.Inventory.Add(demand);
		}

		[Fact]
		public void Galaxy_NewSystemButtonPaysCreatesNextSystemAndPans()
		{
			World.NewGame();
			// Assert.Single fails unless exactly one system exists, and it returns that system.
			SolarSystem first = Assert.Single(SolarSystem.Instances);
			Assert.Same(Data.SystemSpecs[0], first.Specification);
			// The name is expected to be two words: the first a line of GreekAlphabet and the
			// second a line of ConstellationNames.
			string[] name = first.DisplayName.Split(' ');
			Assert.Contains(name[0], Data.GreekAlphabet.text.Split('\n'));
			Assert.Contains(name[1], Data.ConstellationNames.text.Split('\n'));
			Planet[] planets = first.GetComponentsInChildren<Planet>();
			// The sequence comparison is ordered, so exactly three planets are expected, in child
			// order, each named as the system name plus " a", " b" or " c".
			Assert.Equal(new[] { " a", " b", " c" }.Select(s => first.DisplayName + s), planets.Select(p => p.DisplayName));
			foreach (Planet p in planets)
			{
				// Each planet's distance from the system origin must lie between 3 and 10, with
				// 0.01 of slack for float rounding.
				Assert.InRange(p.transform.localPosition.magnitude, 3f - 0.01f, 10f + 0.01f);
				Assert.NotNull(p.Biome);
			}
			Assert.Contains(first.GetComponentInChildren<ParticleSystem>().main.startColor.color, Data.StarColors.Colors);

			// The test builds and wires its own button on the HUD, then presses it through
			// World.Click.
			Button button = Ui<Button>("New System", World.Find("HUD").transform);
			button.onClick.AddListener(PlayerActions.AddNewSystem);
			World.Click(button);
			// The company starts at 1000, as the Demand test's "1,000" label shows, so the second
			// system is expected to cost 500.
			Assert.Equal(500, (int)Company.Money);
			Assert.Equal(2, SolarSystem.Instances.Count);
			SolarSystem second = SolarSystem.Instances[1];
			Assert.Same(Data.SystemSpecs[1], second.Specification);
			Assert.NotEqual(first.DisplayName, second.DisplayName);
			// Only X and Y count here: the two centres must be at least both radii plus
			// SystemBuffer apart, less 0.01 for rounding.
			float gap = ((Vector2)(first.transform.position - second.transform.position)).magnitude;
			Assert.True(gap >= first.Radius + second.Radius + Data.SystemBuffer - 0.01f);
			// Each system's bounds must lie inside VisibleBounds on all four edges, within 0.01.
			Rect bounds = InGameManager.Instance.VisibleBounds;
			foreach (Rect r in new[] { first.CalculateBounds(), second.CalculateBounds() })
				Assert.True(bounds.xMin <= r.xMin + 0.01f && bounds.yMin <= r.yMin + 0.01f && bounds.xMax >= r.xMax - 0.01f && bounds.yMax >= r.yMax - 0.01f);
			Host.SetMousePosition(new Vector3(960, 540)); // away from the scrolling screen edges
			// Three seconds of frames should pan the camera to within 0.1 of the new system in the
			// XY plane.
			World.Run(3);
			Assert.True(((Vector2)(InGameManager.Instance.MainCamera.transform.position - second.transform.position)).magnitude < 0.1f);

			World.Click(button); // the third costs 1500
			// 500 is short of 1500, so the click is refused and nothing is charged.
			Assert.Equal(2, SolarSystem.Instances.Count);
			Assert.Equal(500, (int)Company.Money);
			World.AssertNoErrors();
		}

		[Fact]
		public void Production_FactoriesFillTheirPlanetAndCountProduced()
		{
			World.NewGame();
			// OrderBy sorts false before true, so a factory whose Produces is not a RecipeData is
			// picked when one exists; otherwise a recipe factory is chosen and stocked with its
			// inputs below.
			Factory factory = Object.FindObjectsOfType<Factory>().OrderBy(f => f.Produces is RecipeData).First();
			Inventory inventory = factory.Planet.Inventory;
			if (factory.Produces is RecipeData recipe)
				foreach (RecipeData.RecipeComponent input in recipe.Inputs) inventory.Add(input.Resource, input.Quantity);
			List<ResourceData> products = new List<ResourceData>();
			factory.GetOutputs(products);
			ResourceData product = products[0];
			// Both counts are taken before running, so the asserts compare growth rather than
			// totals.
			int before = inventory.Count(product), produced = Company.GetCountProduced(product);
			float start = InGameManager.Instance.GameTimeElapsed;

			// Runs one production interval at the factory's speed plus 0.5 s of slack; for
			// example, an interval of 10 at speed 2 runs 5.5 s.
			World.Run(factory.Produces.Interval / factory.EfficiencyLevel.SpeedMultiplier + 0.5f);
			Assert.True(inventory.Count(product) > before);
			Assert.True(Company.GetCountProduced(product) - produced >= inventory.Count(product) - before); // all its factories count
			Assert.True(factory.LastProducedTimestamp > start);
			World.AssertNoErrors();
		}

		[Fact]
		public void Demand_DeliveriesEarnMoneyTechAndStatsAndTheHudFollows()
		{
			World.NewGame();
			Planet planet = Planet.Instances.First(p => p.Demands.Count > 0);
			ResourceData demand = planet.Demands[0];
			GameObject particle = null;
			// The particle object is built as an asset and handed to the pool as m_prefab. After
			// three deliveries the pool is expected to hold three Text objects.
			Host.BuildAssets(() =>
			{
				particle = new GameObject("Particle", typeof(Text));
				particle.AddComponent<ParticleObject>();
			});
			Transform root = Panel("Demands", out Transform planetPanel);
			ResourceDisplay row = Ui<ResourceDisplay>("Demand", planetPanel);
			// The row shows this single demanded resource, and the emitter placed under it feeds
			// the pool.
			row.SelectedObject = demand;
			GameObjectPool pool = Ui<GameObjectPool>("Particles", root);
			Host.SetField(pool, "m_prefab", particle);
			Ui<DemandFilledEmitter>("Emitter", row.transform).Particle = pool;
			// Activation comes only now, after every field is set, so the panel wakes up fully
			// wired.
			root.gameObject.SetActive(true);
			World.Click(planet);
			Assert.Equal("1,000", Label("Money"));
			// At the start no ships are in use, out of a fleet limit of 5.
			Assert.Equal("0/5", Label("Fleet"));

			for (int i = 0; i < 3; i++) planet.Inventory.Add(demand); // as a ship unloads
			// Each delivered item pays demand.Value; for example, a Value of 20 makes 60, so Money
			// should read "1,060".
			int earned = 3 * demand.Value;
			// Delivered goods leave the inventory at once, so none remain after the three adds.
			Assert.Equal(0, planet.Inventory.Count(demand));
			Assert.Equal((1000 + earned).ToString("#,##0"), Label("Money"));
			// Each delivered item gives one research point.
			Assert.Equal("3", Label("Research"));
			Assert.Equal(3, Company.GetCountDelivered(demand));
			Assert.Equal(3, Company.ItemsDelivered);
			// The Steam stats are expected to match: three deliveries, and the money earned from
			// them.
			Assert.True(SteamUserStats.GetStat("TOTAL_DELIVERIES", out int delivered) && delivered == 3);
			Assert.True(SteamUserStats.GetStat("TOTAL_MONEY", out int money) && money == earned);
			Assert.True(planet.IsDemandSatisfied(demand));
			Text[] texts = pool.GetComponentsInChildren<Text>();
			Assert.Equal(3, texts.Length);
			// There is one particle per delivery, each showing the value in brackets, for example
			// "[20]".
			Assert.All(texts, t => Assert.Equal("[" + demand.Value + "]", t.text));

			World.Run(1.1f);
			// Earnings are spread over the whole window of IncomeWindowSize times
			// IncomeRateSampleLength seconds and scaled to a minute. For example, 60 earned over
			// ten one-second samples gives 60 / 10 * 60 = 360, shown as "+360 bits/min".
			int perMinute = Mathf.RoundToInt(earned / (Data.IncomeWindowSize * Data.IncomeRateSampleLength) * 60);
			Assert.Equal("+" + perMinute + " bits/min", Label("Income"));
			Done();
		}

		[Fact]
		public void PlanetUpgrade_ButtonUpgradesWhenSatisfiedUncappedAndAffordable()
		{
			World.NewGame();
			Transform root = Panel("Planet Panel", out Transform panel);
			Button button = Ui<Button>("Upgrade", panel);
			button.gameObject.AddComponent<UpgradePlanetButton>();
			// The display is given the word "Upgrade", and the test expects the cost to be
			// appended in brackets, as in "Upgrade [300]".
			Host.SetField(Ui<Text>("Upgrade Text", button.transform).gameObject.AddComponent<UpgradePlanetButtonTextDisplay>(), "m_text", "Upgrade");
			Ui<Text>("Level", panel).gameObject.AddComponent<PlanetLevelDisplay>();
			// The indicator's CanvasGroup alpha is read as its visible state: 0 while no upgrade
			// is possible, 1 when one is.
			UpgradePlanetIndicator indicator = Ui<UpgradePlanetIndicator>("Indicator", panel);
			Host.SetField(indicator, "m_upgradeIcon", Ui<Image>("Icon", indicator.transform));
			Host.SetField(indicator, "m_pulse", Ui<Image>("Pulse", indicator.transform));
			root.gameObject.SetActive(true);
			Planet planet = Planet.Instances.First(p => p.Demands.Count > 0);
			World.Click(planet);
			Assert.Equal("1", Label("Level"));
			Assert.Equal("Upgrade [300]", Label("Upgrade Text"));
			Assert.False(button.interactable); // level cap 1
			Assert.Equal(0f, indicator.GetComponent<CanvasGroup>().alpha);

			// Planetary Development costs 10 of the level-0 tech resource and lifts the level cap,
			// so afterwards only the unmet demands block the upgrade.
			Company.AddTechResource(0, 10);
			Company.ResearchTechnology(Tech("Planetary Development"));
			// World.Frame lets the button and the indicator refresh before each check.
			World.Frame();
			Assert.False(button.interactable); // demands not met
			Deliver(planet);
			World.Frame();
			Assert.True(button.interactable);
			Assert.Equal(1f, indicator.GetComponent<CanvasGroup>().alpha);

			// The first upgrade is expected to cost 300 and to add one producer and one demand;
			// the next upgrade is priced at 800.
			int money = (int)Company.Money, factories = planet.ProducedProduceables.Count(), demands = planet.Demands.Count;
			World.Click(button);
			Assert.Equal(2, planet.Level);
			Assert.Equal(money - 300, (int)Company.Money);
			Assert.Equal(factories + 1, planet.ProducedProduceables.Count());
			Assert.Equal(demands + 1, planet.Demands.Count);
			Assert.Equal("2", Label("Level"));
			Assert.Equal("Upgrade [800]", Label("Upgrade Text"));
			Assert.False(button.interactable); // the new demand is not met
			Assert.Equal(0f, indicator.GetComponent<CanvasGroup>().alpha);
			Done();
		}

		[Fact]
		public void Research_SpendsTechAndUnlocksButtonsAndPalette()
		{
			World.NewGame();
			TechnologyData charts = Tech("Star Charts");
			Transform hud = World.Find("HUD").transform;
			// The unlock objects sit under an inactive node, so the slot and palette fields are
			// set before they wake.
			Transform unlocks = Inactive("Unlocks", hud);
			ActivateByTech slot = Ui<ActivateByTech>("New System Slot", unlocks);
			GameObject newSystem = Ui<Button>("New System", slot.transform).gameObject;
			Host.SetField(slot, "m_target", newSystem);
			Host.SetField(slot, "m_tech", charts);
			ActionPalette palette = Ui<ActionPalette>("Palette", unlocks);
			Transform frame = Ui<Transform>("Frame", palette.transform);
			Button cargo = Ui<Button>("Cargo", frame), systems = Ui<Button>("Systems", frame);
			Host.SetField(palette, "m_parent", frame.gameObject);
			// Each palette button is tied to a prerequisite: Cargo to Cargo Holds, and Systems to
			// Star Charts.
			Host.SetField(palette, "m_actions", new[]
			{
				new ActionPalette.PaletteAction { Button = cargo, PrereqTechnology = Tech("Cargo Holds") },
				new ActionPalette.PaletteAction { Button = systems, PrereqTechnology = charts },
			});
			Button research = Ui<Button>("Research Charts", hud);
			research.onClick.AddListener(() => Company.ResearchTechnology(charts)); // as the tech tree's button would
			unlocks.gameObject.SetActive(true);
			Assert.False(newSystem.activeSelf);
			// Before any research, both the unlocked button and the palette frame are hidden.
			Assert.False(frame.gameObject.activeSelf);

			World.Click(research); // no tech resource yet
			Assert.False(Company.HasTechnology(charts));
			Company.AddTechResource(0, 7);
			Assert.Equal("7", Label("Research"));
			// Star Charts costs 5, so the Research label drops from 7 to 2 and everything tied to
			// it shows, while Cargo stays hidden without Cargo Holds.
			World.Click(research);
			Assert.True(Company.HasTechnology(charts));
			Assert.Equal("2", Label("Research"));
			Assert.True(newSystem.activeSelf);
			Assert.True(frame.gameObject.activeSelf);
			Assert.True(systems.gameObject.activeSelf);
			Assert.False(cargo.gameObject.activeSelf);
			Assert.True(SteamUserStats.GetStat("TECH_RESEARCHED", out int count) && count == 1);
			World.AssertNoErrors();
		}

		/// <summary>
		/// Builds the surface panel from a single tile template. The tests rely on its child order:
		/// Ground is child 0 of a tile, Factory is child 1, and Icon is child 0 of Factory, toggled
		/// through m_enable.
		/// </summary>
		static Transform SurfacePanel(out SelectorBehavior<Component> surface)
		{
			GameObject root = Inactive("Surface Panel").gameObject;
			surface = root.AddComponent<SelectorBehavior<Component>>();
			Transform tiles = Ui<Populator>("Tiles", root.transform).transform;
			tiles.gameObject.AddComponent<PlanetSurfaceTilePopulator>();
			Transform tile = Ui<PlanetTileDisplay>("Tile", tiles).transform;
			Ui<Image>("Ground", tile).gameObject.AddComponent<PlanetTileEfficiencyColorGetter>();
			tile.GetChild(0).gameObject.AddComponent<PlanetTileDraggedFactoryReceiver>();
			PlanetTileFactorySelector selector = Ui<PlanetTileFactorySelector>("Factory", tile);
			GameObject icon = Ui<Image>("Icon", selector.transform).gameObject;
			Host.SetField(selector, "m_enable", icon);
			root.SetActive(true);
			return tiles;
		}

		[Fact]
		public void PlanetSurface_TilesShowEfficiencyAndFactoriesMoveByDrag()
		{
			World.NewGame();
			Planet planet = Planet.Instances[0];
			// Adds a factory for a resource the planet does not make yet: Water if it already
			// makes Ore, otherwise Ore.
			planet.AddFactory(Res(planet.ProducedResources.Contains(Res("Ore")) ? "Water" : "Ore"));
			World.Frame();
			PlanetSurface surface = planet.GetComponent<PlanetSurface>();
			Transform tiles = SurfacePanel(out SelectorBehavior<Component> selector);
			selector.SelectedObject = surface;
			// Row-major index on the grid four tiles wide: (1, 2) maps to 2 * 4 + 1 = 9.
			int At(Vector2Int p) => p.y * 4 + p.x;
			GameObject Ground(int i) => tiles.GetChild(i).GetChild(0).gameObject;
			GameObject Icon(int i) => tiles.GetChild(i).GetChild(1).GetChild(0).gameObject;
			PlanetTileFactorySelector OnTile(int i) => tiles.GetChild(i).GetComponentInChildren<PlanetTileFactorySelector>();
			// Twelve active tiles, making a grid four wide and three high.
			Assert.Equal(12, tiles.Cast<Transform>().Count(t => t.gameObject.activeSelf));
			int[] perLevel = new int[5];
			for (int i = 0; i < 12; i++)
			{
				// Tile i sits at column i % 4 and row i / 4; for example, i = 6 is (2, 1).
				PlanetTile tile = surface.GetTile(i % 4, i / 4);
				Assert.Same(tile, tiles.GetChild(i).GetComponent<PlanetTileDisplay>().SelectedObject);
				Assert.Equal(Data.FactoryEfficiencies[tile.Efficiency.Level].Color, Ground(i).GetComponent<Image>().color);
				Factory factory = surface.GetFactoryAt(tile.Position);
				Assert.Same(factory, OnTile(i).SelectedObject);
				Assert.Equal(factory != null, Icon(i).activeSelf);
				perLevel[tile.Efficiency.Level]++;
			}
			// Efficiency levels are expected to be spread as none at 0, five at 1, four at 2, two
			// at 3 and one at 4, twelve tiles in all.
			Assert.Equal(new[] { 0, 5, 4, 2, 1 }, perLevel);
			Factory[] factories = planet.GetComponentsInChildren<Factory>();
			// No two factories share a tile.
			Assert.Equal(factories.Length, factories.Select(f => f.Position).Distinct().Count());

			// The first empty tile in index order.
			Vector2Int free = Enumerable.Range(0, 12).Select(i => new Vector2Int(i % 4, i / 4)).First(p => surface.GetFactoryAt(p) == null);
			Vector2Int from = factories[0].Position, other = factories[1].Position;
			DragManager.Instance.BeginDrag(factories[0]);
			// Drop returns true when the ground tile takes the factory; the factory icon then
			// moves from the old tile to the new one.
			Assert.True(DragManager.Instance.Drop(Ground(At(free))));
			Assert.Equal(free, factories[0].Position);
			Assert.True(Icon(At(free)).activeSelf);
			Assert.False(Icon(At(from)).activeSelf);

			DragManager.Instance.BeginDrag(factories[0]); // onto the other factory: they swap
			DragManager.Instance.Drop(Ground(At(other)));
			Assert.Equal(other, factories[0].Position);
			Assert.Equal(free, factories[1].Position);
			Assert.Same(factories[0], OnTile(At(other)).SelectedObject);
			Assert.Same(factories[1], OnTile(At(free)).SelectedObject);
			World.AssertNoErrors();
		}

		[Fact]
		public void PlanetPanel_ShowsSpriteLevelProductionAndRouteStops()
		{
			World.NewGame();
			Transform root = Panel("Planet Panel", out Transform panel);
			Ui<Image>("Sprite", panel).gameObject.AddComponent<PlanetSpriteDisplay>();
			Ui<Text>("Level", panel).gameObject.AddComponent<PlanetLevelDisplay>();
			Transform production = Ui<Populator>("Production", panel).transform;
			production.gameObject.AddComponent<ProductionDisplay>();
			Ui<ProduceableDisplay>("Product", production);
			Transform stops = Ui<Populator>("Stops", panel).transform;
			stops.gameObject.AddComponent<PlanetTradeRoutesDisplay>();
			Ui<TradeRouteNodeDisplay>("Stop", stops);
			// Adds a conditional display of type T with a child target wired as m_target; the test
			// reads the target's activeSelf as the condition's result.
			GameObject Conditional<T>(string name) where T : BaseConditionalDisplay
			{
				T display = Ui<T>(name, panel);
				GameObject target = new GameObject(name + " Target");
				target.transform.SetParent(display.transform, false);
				Host.SetField(display, "m_target", target);
				return target;
			}
			GameObject hasFactories = Conditional<IfHasFactories>("IfHasFactories");
			GameObject hasInventory = Conditional<IfHasInventory>("IfHasInventory");
			GameObject isPlanet = Conditional<IfIs>("IfIs");
			root.gameObject.SetActive(true);
			// Nothing is selected yet, so the IfIs target is hidden.
			Assert.False(isPlanet.activeSelf);

			Planet[] planets = SolarSystem.Instances[0].GetComponentsInChildren<Planet>();
			Planet planet = planets[0];
			World.Click(planet);
			Assert.Same(planet.Biome.SurfaceSprite, World.Find("Sprite").GetComponent<Image>().sprite);
			Assert.Equal("1", Label("Level"));
			// Inactive rows are skipped, so only the products on show are compared, in order, with
			// the planet's.
			Produceable[] shown = production.Cast<Transform>().Where(t => t.gameObject.activeSelf)
				.Select(t => t.GetComponent<ProduceableDisplay>().SelectedObject).ToArray();
			Assert.Equal(planet.ProducedProduceables, shown);
			Assert.True(hasFactories.activeSelf && hasInventory.activeSelf && isPlanet.activeSelf);
			// There is no route yet, so the first stop row is hidden.
			Assert.False(stops.GetChild(0).gameObject.activeSelf);

			World.Key(KeyCode.R); // a route from this planet, ended on another
			// A planet is clicked only while route creation is still on, so the clicking stops
			// once the route is finished.
			foreach (Planet other in planets.Skip(1))
				if (Selectable.CurrentMode == SelectionMode.CreateTradeRoute) World.Click(other);
			Assert.Equal(SelectionMode.Default, Selectable.CurrentMode);
			Assert.False(isPlanet.activeSelf); // the route is selected
			World.Click(planet);
			TradeRouteNodeDisplay stop = stops.GetChild(0).GetComponent<TradeRouteNodeDisplay>();
			Assert.True(stop.gameObject.activeSelf);
			// Once the route exists, the planet panel lists a stop at this planet.
			Assert.Same(planet, stop.SelectedObject.Planet);
			Assert.True(isPlanet.activeSelf);
			Done();
		}

		[Fact]
		public void Inventory_StackHeightStacksPerTypeAndCapacitiesHoldWithInfinity()
		{
			World.NewGame();
			ResourceData ore = Res("Ore"), water = Res("Water");
			Inventory open = new GameObject("Open").AddComponent<Inventory>();
			// With no limits set, a million ore fits in one stack.
			Assert.True(open.CanAdd(ore, 1000000));
			open.Add(ore, 1000000);
			Assert.Equal(1000000, Assert.Single(open.Items).Quantity);

			Inventory hold = new GameObject("Hold").AddComponent<Inventory>();
			hold.MaxStackHeight = 20;
			hold.MaxStacksPerType = 2;
			// Two stacks of 20 hold 40, so 41 does not fit.
			Assert.True(hold.CanAdd(ore, 40));
			Assert.False(hold.CanAdd(ore, 41));
			for (int i = 0; i < 45; i++) hold.Add(ore);
			// Forty-five single adds fill 20 + 20, and the last five are refused.
			Assert.Equal(new[] { 20, 20 }, hold.Items.Select(st => st.Quantity));
			hold.Add(ore, 5); // all or nothing
			Assert.Equal(40, hold.Count(ore));
			// Remove returns what it could not take, here 0. Ore is left as stacks of 20 and 5;
			// then 25 water makes stacks of 20 and 5, and 10 more ore lifts the 5 to 15.
			Assert.Equal(0, hold.Remove(ore, 15)); // the newest stack first
			hold.Add(water, 25);
			hold.Add(ore, 10);
			Assert.Equal(new[] { 20, 15, 20, 5 }, hold.Items.Select(st => st.Quantity));
			// Asking for 30 of the 25 water leaves 5 short and no water, so two ore stacks remain.
			Assert.Equal(5, hold.Remove(water, 30));
			hold.StackCapacity = 2;
			// StackCapacity counts stacks of every type, and the two ore stacks already fill a
			// limit of 2.
			Assert.False(hold.CanAdd(water));
			hold.StackCapacity = 0;
			hold.ItemCapacity = 40;
			// With ItemCapacity 40 and 35 ore held, exactly 5 more items fit.
			Assert.True(hold.CanAdd(water, 5));
			Assert.False(hold.CanAdd(water, 6));
			// A copy made with Object.Instantiate keeps the item capacity.
			Assert.Equal(40, Object.Instantiate(hold).ItemCapacity);
			hold.Add(new ItemStack(ore, 5)); // a whole stack tops up too
			hold.ItemCapacity = 0;
			// The 5-ore stack brought ore to 40; with no item limit, 25 water then fills stacks of
			// 20 and 5.
			hold.Add(new ItemStack(water, 25));
			Assert.Equal(new[] { 20, 20, 20, 5 }, hold.Items.Select(st => st.Quantity));
			// 0 means no limit.
			Assert.False(open.IsAtItemCapacity || open.IsAtStackCapacity);

			// Division rounds toward positive infinity: 22 / 10 = 2.2 gives 3, 20 / 10 gives 2, -5
			// / 20 gives 0, and -7 / 2 = -3.5 gives -3. A finite value over infinity gives 0, and
			// infinity over 20 stays infinite.
			Assert.Equal(3, (int)PeriodicInt.DivideRoundUp(22, 10));
			Assert.Equal(2, (int)PeriodicInt.DivideRoundUp(20, 10));
			Assert.Equal(0, (int)PeriodicInt.DivideRoundUp(-5, 20));
			Assert.Equal(-3, (int)PeriodicInt.DivideRoundUp(-7, 2));
			Assert.Equal(0, (int)PeriodicInt.DivideRoundUp(5, PeriodicInt.PositiveInfinity));
			Assert.Equal(PeriodicInt.PositiveInfinity, PeriodicInt.DivideRoundUp(PeriodicInt.PositiveInfinity, 20));
		}

		[Fact]
		public void Production_UsesIngredientsRunsAtPlanetEfficiencyAndStopsWhenFull()
		{
			World.NewGame();
			ResourceData ore = Res("Ore"), metal = Res("Metal");
			Inventory depot = new GameObject("Depot").AddComponent<Inventory>();
			// One stack of at most 2 per resource, so the metal stack is full after a single
			// smelt.
			depot.MaxStackHeight = 2;
			depot.MaxStacksPerType = 1;
			// The smelter is a child of the depot and is expected to take from and fill the
			// depot's inventory.
			Factory smelter = Ui<Factory>("Smelter", depot.transform);
			smelter.Produces = Data.AllRecipes.Elements.First(r => r.name == "Smelting");
			depot.Add(ore, 2);
			depot.Add(metal, 1);
			World.Run(10.2f); // no planet: the lowest efficiency, speed 1
			Assert.Equal(0, depot.Count(ore));
			// Two ore and one metal become no ore and two metal within 10.2 s: one smelt turns two
			// ore into one metal.
			Assert.Equal(2, depot.Count(metal));
			depot.Add(ore, 2); // ingredients, but the metal stack is full
			World.Run(10.2f);
			Assert.Equal(2, depot.Count(ore));
			// CanProduce is false while the output stack is full.
			Assert.False(smelter.CanProduce);
			depot.Remove(metal, 2);
			depot.Remove(ore, 1); // one ore short
			World.Run(10.2f);
			// With one ore of the two needed, no metal is made.
			Assert.Equal(0, depot.Count(metal));

			Factory mine = Object.FindObjectsOfType<Factory>().First(f => f.Produces is ResourceData && f.Planet);
			Planet planet = mine.Planet;
			Assert.Equal(Data.FactoryEfficiencies[0].SpeedMultiplier, mine.EfficiencyLevel.SpeedMultiplier);
			EfficiencyLevel changed = default;
			mine.OnEfficiencyChanged += (f, e) => changed = e;
			// Upgrading the planet moves the mine to efficiency level 1 and raises
			// OnEfficiencyChanged with that level.
			planet.Upgrade();
			Assert.Equal(1, changed.Level);
			float progress = mine.CurrentProgress;
			World.Run(1);
			// Progress is a fraction of one cycle: one second at speed s on interval i adds s / i
			// and wraps past 1. For example, 0.9 + 1.5 / 10 = 1.05 reads as 0.05, checked within
			// 0.02.
			Assert.Equal((progress + Data.FactoryEfficiencies[1].SpeedMultiplier / mine.Produces.Interval) % 1f, mine.CurrentProgress, 0.02f);
		}

		[Fact]
		public void Research_NeedsTechResourceAndPrerequisitesAndAppliesEachBonus()
		{
			World.NewGame();
			Company c = Company;
			c.AddTechResource(0, 200);
			c.ResearchTechnology(Tech("Cargo Holds")); // needs Fleet Logistics
			c.ResearchTechnology(Tech("Trade Agreements")); // needs Planetary Development
			c.ResearchTechnology(Tech("Planetary Development"));
			c.ResearchTechnology(Tech("Trade Agreements")); // needs level 1 resource
			// Only Planetary Development went through, costing 10: 200 becomes 190.
			Assert.Equal(190, (int)c.GetTechResource(0));
			Assert.False(c.HasTechnology(Tech("Cargo Holds")) || c.HasTechnology(Tech("Trade Agreements")));
			c.ResearchTechnology(Tech("Planetary Development")); // owned already
			Assert.Equal(190, (int)c.GetTechResource(0));
			// Planetary Development is expected to lift the planet level cap to 3.
			Assert.Equal(3, (int)c.PlanetLevelCap);

			c.AddTechResource(1, 5);
			foreach (string name in new[] { "Fleet Logistics", "Long Routes", "Cargo Holds", "Fast Engines", "Cranes", "Trade Agreements" })
				c.ResearchTechnology(Tech(name));
			// The six techs cost 75 of the level-0 resource and all 5 of the level-1 resource: 190
			// becomes 115.
			Assert.Equal(115, (int)c.GetTechResource(0));
			Assert.Equal(0, (int)c.GetTechResource(1));
			// The fleet limit goes from 5 to 10.
			Assert.Equal("0/10", Label("Fleet"));
			Assert.Equal(4, (int)c.MaxTradeRouteNodes);
			Assert.Equal(1.5f, c.ShipCargoCapMultiplier);
			Assert.Equal(1.5f, c.ShipMoveSpeedMultiplier);
			Assert.Equal(1.5f, c.ShipLoadSpeedMultiplier);
			Assert.Equal(1.25f, c.GoodSalePriceMultiplier);
			Planet planet = Planet.Instances.First(p => p.Demands.Count > 0);
			int money = (int)c.Money;
			planet.Inventory.Add(planet.Demands[0], 2);
			// With a sale multiplier of 1.25, two items of Value 20 pay round(2 * 20 * 1.25) = 50.
			Assert.Equal(money + Mathf.RoundToInt(2 * planet.Demands[0].Value * 1.25f), (int)c.Money);

			c.RemoveTechnology(Tech("Fleet Logistics"));
			// Removing Fleet Logistics returns the fleet limit to 5, while the cargo bonus from
			// Cargo Holds stays.
			Assert.Equal("0/5", Label("Fleet"));
			Assert.Equal(1.5f, c.ShipCargoCapMultiplier);
		}

		[Fact]
		public void PlanetUpgrade_NeedsSatisfiedDemandsALevelBelowTheCapAndMoney()
		{
			World.NewGame();
			Company c = Company;
			Planet planet = Planet.Instances.First(p => p.Demands.Count > 0);
			c.AddTechResource(0, 10);
			c.ResearchTechnology(Tech("Planetary Development"));
			PlayerActions.UpgradePlanet(planet); // demands not met
			Assert.Equal(1, planet.Level);
			Deliver(planet);
			Assert.True(planet.CanLevelUp);
			// Pays all but 299, leaving the company one short of the 300 upgrade price.
			c.Pay((int)c.Money - 299);
			PlayerActions.UpgradePlanet(planet); // 300 needed
			Assert.Equal(1, planet.Level);
			Assert.Equal(299, (int)c.Money);
			c.AddMoney(1, false);
			PlayerActions.UpgradePlanet(planet);
			Assert.Equal(2, planet.Level);
			// The whole 300 is spent, leaving 0.
			Assert.Equal(0, (int)c.Money);
			Assert.False(planet.CanLevelUp); // its new demand

			// Plenty of money is added, so only the demands and the level cap decide the next
			// upgrades.
			c.AddMoney(10000, false);
			Deliver(planet);
			PlayerActions.UpgradePlanet(planet);
			Assert.Equal(3, planet.Level);
			Deliver(planet);
			Assert.True(planet.AllDemandsSatisfied && planet.IsLevelCapped);
			int money = (int)c.Money;
			PlayerActions.UpgradePlanet(planet); // at the cap of 3
			Assert.Equal(3, planet.Level);
			Assert.Equal(money, (int)c.Money);
		}

		[Fact]
		public void GenerationWeights_FollowTheTooltipsOfGlobalDataAndProduceable()
		{
			World.NewGame();
			InGameManager manager = InGameManager.Instance;
			ResourceData made = null, used = null, rare = null;
			RecipeData recipe = null;
			// Fresh resources and a recipe that turns 2 used into 1 made; made starts at the base
			// demand weight of 1.
			Host.BuildAssets(() =>
			{
				made = ScriptableObject.CreateInstance<ResourceData>();
				used = ScriptableObject.CreateInstance<ResourceData>();
				rare = ScriptableObject.CreateInstance<ResourceData>();
				recipe = ScriptableObject.CreateInstance<RecipeData>();
				recipe.Inputs = new[] { new RecipeData.RecipeComponent(used, 2) };
				recipe.Outputs = new[] { new RecipeData.RecipeComponent(made, 1) };
			});
			int lacking = Data.ProductionLackingDemandWeight, consumer = Data.ConsumerLackingProductionWeight;
			Assert.Equal(1f, manager.GetDemandWeight(made));
			// Each generated recipe counts once per call, so two calls give made two
			// lacking-demand bonuses and used two consumer bonuses.
			manager.NotifyProductionGenerated(recipe);
			manager.NotifyProductionGenerated(recipe);
			Assert.Equal(1f + 2 * lacking, manager.GetDemandWeight(made)); // made, demanded nowhere
			Assert.Equal(1f + 2 * consumer, manager.GetDemandWeight(used)); // used, made nowhere
			manager.NotifyProductionGenerated(used);
			// Producing used directly adds one lacking-demand bonus and removes one consumer
			// bonus.
			Assert.Equal(1f + lacking + consumer, manager.GetDemandWeight(used));
			manager.NotifyDemandGenerated(made);
			manager.NotifyDemandGenerated(used);
			// Once demanded, made loses its lacking-demand bonus and is back to 1, while used
			// keeps one consumer bonus.
			Assert.Equal(1f, manager.GetDemandWeight(made));
			Assert.Equal(1f + consumer, manager.GetDemandWeight(used));
			used.SoftMaxDemand = 1;
			// A soft demand maximum of 1, already reached, drops used to the base weight.
			Assert.Equal(1f, manager.GetDemandWeight(used));

			rare.SoftMinProduction = 3;
			// The expected numbers are 1 plus the shortfall below SoftMinProduction: 1 + 3 = 4
			// with none produced, and 1 + 2 = 3 after one. A soft maximum of 1, once reached,
			// gives 1.
			Assert.Equal(4f, manager.GetProduceWeight(rare));
			manager.NotifyProductionGenerated(rare);
			Assert.Equal(3f, manager.GetProduceWeight(rare));
			rare.SoftMaxProduction = 1;
			Assert.Equal(1f, manager.GetProduceWeight(rare));
			made.SoftMinProduction = 5; // the recipe weighs its output
			Assert.Equal(manager.GetProduceWeight(made), manager.GetProduceWeight(recipe));
			// The static occurrence weights give 4 for this recipe and 0 for null.
			Assert.Equal(4f, Produceable.GetProductionOccurrenceWeight(recipe));
			Assert.Equal(0f, Produceable.GetProductionOccurrenceWeight(null));
			Assert.Equal(0f, ResourceData.GetDemandOccurrenceWeight(null));
		}
	}
}
