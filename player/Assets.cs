// Stand-in for the Unity asset files the editor would have saved (GlobalData, resources, recipes,
// technologies, ships, biomes, generator specs, save lists, the tutorial, and the prefabs): built
// once in code, with fixed GUIDs. Missing art is blank.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Scripting;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Builds the shared assets and prefabs and exposes them through static fields, which other
	/// code reads after Build has run.
	/// </summary>
	public static class Assets
	{
		/// <summary>
		/// Planets and the blocking collider of each route link are put on this layer; Boot.Start
		/// gives it the name "Blocking".
		/// </summary>
		public const int BlockingLayer = 8;
		/// <summary>
		/// Set only as the last step of BuildAll, so a non-null value means every field filled by
		/// BuildAll is set.
		/// </summary>
		public static GlobalData Global;
		public static SpaceshipData Shuttle, Freighter;
		public static ConversationData Tutorial;
		public static ScriptController.Trigger[] GameTriggers;
		public static AudioClip Music;
		public static UnityEngine.Audio.AudioMixer Mixer;
		public static GameObject CargoParticlePrefab;

		public static void Build()
		{
			// Build does nothing once Global is set. If BuildAll throws before its last line,
			// Global stays null and the next call builds again.
			if (Global == null) Host.BuildAssets(BuildAll);
		}

		/// <summary>
		/// Hashes the UTF-8 name with MD5, whose 16 bytes are exactly what the Guid constructor
		/// takes. The same name therefore gives the same ID on every run, and two assets with the
		/// same name share one ID.
		/// </summary>
		static Guid Id(string name) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(name)));

		/// <summary>
		/// Creates a named ScriptableObject. The name also seeds the asset's ID, so names passed
		/// here should differ among assets that carry an ID.
		/// </summary>
		static T So<T>(string name) where T : ScriptableObject
		{
			T o = ScriptableObject.CreateInstance<T>();
			o.name = name;
			// Only PeriodicScriptableObject types get an ID. The GUID's bytes go into the field
			// m_uniqueIdBytes through Host.SetField.
			if (o is PeriodicScriptableObject) Host.SetField(o, "m_uniqueIdBytes", Id(name).ToByteArray());
			return o;
		}

		/// <summary>
		/// Wraps the given assets in a named list asset. The params array itself becomes Elements
		/// in argument order, and a call with no items gives an empty list.
		/// </summary>
		static TList List<TList, T>(string name, params T[] items) where TList : ScriptableObjectList<T> where T : PeriodicScriptableObject
		{
			TList list = So<TList>(name);
			list.Elements = items;
			return list;
		}

		static GameObject Go(string name, Transform parent = null)
		{
			GameObject go = new GameObject(name);
			if (parent) go.transform.SetParent(parent, false);
			return go;
		}

		static TextAsset Text(string name, string text)
		{
			TextAsset t = new TextAsset(text);
			t.name = name;
			return t;
		}

		/// <summary>
		/// Builds a good whose short description and production interval depend on raw. Ore, which
		/// is raw, gets "Mined on planets." and Interval 5; Metal, which is made, gets "Made in
		/// factories." and Interval 8. The display name is used for singular and plural alike.
		/// </summary>
		static ResourceData Res(string name, bool raw, int level, int value, int tech, Color color)
		{
			ResourceData r = So<ResourceData>(name);
			r.DisplayName = name;
			r.DisplayNamePlural = name;
			r.DescriptionShort = raw ? "Mined on planets." : "Made in factories.";
			r.IconSmall = new Sprite();
			r.IsRaw = raw;
			r.Level = level;
			r.Value = value;
			r.TechValueLevel = tech;
			r.Color = color;
			r.Interval = raw ? 5 : 8;
			return r;
		}

		/// <summary>
		/// Turns each (good, count) pair into an input component and always outputs a single unit,
		/// with Interval 10. Smelting, for example, takes 2 Ore and yields 1 Metal.
		/// </summary>
		static RecipeData Recipe(string name, ResourceData output, params (ResourceData, int)[] inputs)
		{
			RecipeData r = So<RecipeData>(name);
			r.Inputs = Array.ConvertAll(inputs, i => new RecipeData.RecipeComponent(i.Item1, i.Item2));
			r.Outputs = new[] { new RecipeData.RecipeComponent(output, 1) };
			r.Interval = 10;
			return r;
		}

		/// <summary>
		/// Costs always has four entries, and the last two are zero. The description is the name
		/// plus a full stop, and prerequisites keep argument order, empty when none are passed.
		/// </summary>
		static TechnologyData Tech(string name, int cost0, int cost1, params TechnologyData[] prerequisites)
		{
			TechnologyData t = So<TechnologyData>(name);
			t.DisplayName = name;
			t.Description = name + ".";
			t.Costs = new[] { cost0, cost1, 0, 0 };
			t.Prerequisites = prerequisites;
			return t;
		}

		/// <summary>
		/// Every ship turns at 180 and loads as fast as it unloads. CanUpgradeTo starts as an empty
		/// array rather than null, and callers replace it for ships that upgrade.
		/// </summary>
		static SpaceshipData Ship(string name, int cost, float speed, int capacity, float loadTime, TechnologyData tech)
		{
			SpaceshipData s = So<SpaceshipData>(name);
			s.DisplayName = name;
			s.Cost = cost;
			s.BaseSpeed = speed;
			s.TurnSpeed = 180;
			s.Capacity = capacity;
			s.LoadTime = s.UnloadTime = loadTime;
			s.RequiredTech = tech;
			s.CanUpgradeTo = new SpaceshipData[0];
			return s;
		}

		/// <summary>
		/// Each spec starts with empty allowed-production and allowed-demand lists, and both
		/// allow-all levels are set to 1. The counts run from 1 to the given maximum, and the angle
		/// stays -1 unless a caller passes one, as the home planet does with 0.
		/// </summary>
		static PlanetGeneratorSpec PlanetSpec(string name, int production, int demands, float angle = -1)
		{
			PlanetGeneratorSpec p = So<PlanetGeneratorSpec>(name);
			Host.SetField(p, "m_allowedProduction", new Produceable[0]);
			Host.SetField(p, "m_allowedDemands", new ResourceData[0]);
			Host.SetField(p, "m_allowAllProdUpToLevel", 1);
			Host.SetField(p, "m_allowAllDemandsUpToLevel", 1);
			p.ProductionCount = new Range1Di(1, production);
			p.DemandCount = new Range1Di(1, demands);
			p.OffsetAngle = angle;
			return p;
		}

		/// <summary>
		/// All systems share orbit radii from 3 to 10. The planet count comes from the given
		/// bounds, and the planet specs are stored in the order given.
		/// </summary>
		static SystemGeneratorSpec SystemSpec(string name, int minPlanets, int maxPlanets, params PlanetGeneratorSpec[] planets)
		{
			SystemGeneratorSpec s = So<SystemGeneratorSpec>(name);
			s.PlanetSpecs = planets;
			s.PlanetCount = new Range1Di(minPlanets, maxPlanets);
			s.OrbitRadius = new Range1D(3, 10);
			return s;
		}

		static EfficiencyLevelData Efficiency(Color color, float speed, int weight)
		{
			return new EfficiencyLevelData { Color = color, SpeedMultiplier = speed, OccurenceWeight = weight };
		}

		static void BuildAll()
		{
			// Everything below hangs off this one object, which is published as Global only at the
			// end.
			GlobalData g = So<GlobalData>("GlobalData");

			// Goods of levels 1 to 3; at each level one is made from others.
			ResourceData ore = Res("Ore", true, 1, 10, 0, new Color(0.6f, 0.4f, 0.3f));
			ResourceData water = Res("Water", true, 1, 8, 0, new Color(0.3f, 0.5f, 1f));
			ResourceData metal = Res("Metal", false, 1, 30, 0, new Color(0.7f, 0.7f, 0.8f));
			ResourceData crystal = Res("Crystal", true, 2, 20, 1, new Color(0.8f, 0.3f, 0.9f));
			ResourceData silicon = Res("Silicon", true, 2, 25, 1, new Color(0.5f, 0.5f, 0.6f));
			ResourceData fuel = Res("Fuel", false, 2, 60, 1, new Color(1f, 0.6f, 0.1f));
			ResourceData helium = Res("Helium", true, 3, 40, 2, new Color(0.9f, 0.9f, 0.5f));
			ResourceData alloy = Res("Alloy", false, 3, 150, 2, new Color(0.4f, 0.8f, 0.8f));
			g.AllResources = List<ResourceDataList, ResourceData>("AllResources", ore, water, metal, crystal, silicon, fuel, helium, alloy);
			// Recipes chain across levels: Ore makes Metal, Water plus Crystal makes Fuel, and
			// Metal plus Fuel makes Alloy. Alloy therefore depends on all three raw chains below
			// it.
			g.AllRecipes = List<ProduceableList, Produceable>("AllRecipes",
				Recipe("Smelting", metal, (ore, 2)), Recipe("Refining", fuel, (water, 1), (crystal, 1)), Recipe("Alloying", alloy, (metal, 2), (fuel, 1)));

			// Technologies, each with one kind of bonus.
			TechnologyData charts = Tech("Star Charts", 5, 0);
			TechnologyData development = Tech("Planetary Development", 10, 0);
			development.PlanetLevelCap = 3;
			TechnologyData logistics = Tech("Fleet Logistics", 10, 0);
			logistics.FleetCapModifier = 5;
			TechnologyData longRoutes = Tech("Long Routes", 10, 0);
			longRoutes.MaxRouteNodesModifier = 2;
			// Cargo Holds, Fast Engines and Cranes each require Fleet Logistics, and Freighter
			// Hulls requires Cargo Holds. Reaching the Freighter takes Fleet Logistics, then Cargo
			// Holds, then Freighter Hulls.
			TechnologyData holds = Tech("Cargo Holds", 15, 0, logistics);
			holds.ShipCargoCapBonus = 0.5f;
			TechnologyData engines = Tech("Fast Engines", 15, 0, logistics);
			engines.ShipMoveSpeedBonus = 0.5f;
			TechnologyData cranes = Tech("Cranes", 15, 0, logistics);
			cranes.ShipLoadSpeedBonus = 0.5f;
			TechnologyData trade = Tech("Trade Agreements", 10, 5, development);
			trade.GoodSalePriceBonus = 0.25f;
			TechnologyData hulls = Tech("Freighter Hulls", 20, 5, holds);
			// BuildTriggers reads this field for its condition, so it must be set before that
			// call.
			g.NewSystemsTech = charts;
			g.AllTechnology = List<TechnologyDataList, TechnologyData>("AllTechnology",
				charts, development, logistics, longRoutes, holds, engines, cranes, trade, hulls);

			// Ships: the shuttle upgrades to the freighter.
			Freighter = Ship("Freighter", 250, 3, 12, 0.3f, hulls);
			Shuttle = Ship("Shuttle", 100, 2, 5, 0.5f, null);
			// The Freighter is built first so that the Shuttle's upgrade list can refer to it.
			Shuttle.CanUpgradeTo = new[] { Freighter };
			// GlobalData has no field for this list; it is kept only through ObjectsList below.
			SpaceshipDataList ships = List<SpaceshipDataList, SpaceshipData>("AllSpaceships", Shuttle, Freighter);
			// A particle to a loading ship keeps its speed: twice the fastest ship's, so it catches up.
			g.CargoParticleInitialSpeedLoad = 6;

			// Each biome uses its name as its display name and gets an empty sprite.
			BiomeData Biome(string name)
			{
				BiomeData b = So<BiomeData>(name);
				b.DisplayName = name;
				b.SurfaceSprite = new Sprite();
				return b;
			}
			g.AllBiomes = List<BiomeDataList, BiomeData>("AllBiomes", Biome("Desert"), Biome("Ocean"), Biome("Ice"));

			// The first system: three planets with one to two factories and one demand; later ones
			// (the last spec repeats) have two to four.
			PlanetGeneratorSpec home = PlanetSpec("HomePlanet", 1, 1, 0);
			// Colony and frontier specs keep the default angle of -1; only the home planet passes
			// 0.
			PlanetGeneratorSpec colony = PlanetSpec("ColonyPlanet", 2, 1);
			PlanetGeneratorSpec frontier = PlanetSpec("FrontierPlanet", 2, 2);
			g.SystemSpecs = new[]
			{
				SystemSpec("FirstSystem", 3, 3, home, colony, colony),
				SystemSpec("OuterSystem", 2, 4, colony, frontier),
			};

			g.PlanetTileSize = new Vector2Int(4, 3);
			g.PlanetBuffer = 2;
			g.SystemBuffer = 6;
			g.BaseFleetCap = 5;
			g.NewGameMoney = 1000;
			// Indexed by the level a planet upgrades to.
			g.PlanetUpgradeCost = new[] { 0, 0, 300, 800 };
			// Index = planet level minus product level (up to 5 - 1); tiles draw from index 1 (Spotty) up.
			g.FactoryEfficiencies = new[]
			{
				Efficiency(Color.gray, 1f, 0),
				Efficiency(Color.red, 1.25f, 3),
				Efficiency(Color.yellow, 1.5f, 4),
				Efficiency(Color.green, 2f, 2),
				Efficiency(Color.cyan, 3f, 1),
			};
			// Names are separated by newlines, and the last name also ends with one.
			g.GreekAlphabet = Text("GreekAlphabet", "Alpha\nBeta\nGamma\nDelta\nEpsilon\nZeta\nEta\nTheta\n");
			g.ConstellationNames = Text("ConstellationNames", "Orion\nLyra\nCygnus\nDraco\nPegasus\nAquila\nCarina\n");
			g.StarColors = So<ColorList>("StarColors");
			g.StarColors.Colors = new[] { new Color(1f, 0.9f, 0.6f), new Color(1f, 0.5f, 0.3f), new Color(0.7f, 0.8f, 1f) };
			g.InvalidRouteAudio = Clip("InvalidRoute", 0.3f);
			g.NewSystemAudio = Clip("NewSystem", 1f);
			Music = Clip("Music", 120f);
			Mixer = new UnityEngine.Audio.AudioMixer();

			// The tutorial must exist before BuildTriggers, whose start action refers to Tutorial.
			Tutorial = BuildTutorial();
			GameTriggers = BuildTriggers(g);
			// ObjectsList must exist before BuildPrefabs, which fills in its Prefabs.
			g.ObjectsList = So<SaveLoadObjects>("SaveLoadObjects");
			BuildPrefabs(g);
			// The AllConversations list is made only here, with the tutorial as its one
			// conversation.
			g.ObjectsList.ScriptableObjectLists = new ScriptableObjectList[]
			{
				g.AllResources, g.AllRecipes, g.AllTechnology, g.AllBiomes, ships,
				List<ConversationDataList, ConversationData>("AllConversations", Tutorial),
			};
			// Assigned last, so Build sees a non-null Global only after everything above has
			// succeeded.
			Global = g;
		}

		/// <summary>
		/// Makes a mono clip at 1000 samples per second, so length seconds become length × 1000
		/// samples. For example, 0.3 gives 300 samples, which is 0.3 seconds.
		/// </summary>
		static AudioClip Clip(string name, float length) => AudioClip.Create(name, (int)(length * 1000), 1, 1000, false);

		/// <summary>
		/// Same as So, limited to conditional types.
		/// </summary>
		static T Condition<T>(string name) where T : BaseConditional => So<T>(name);

		/// <summary>
		/// Wraps each conditional in its own ConditionalInstance. With no arguments the result is
		/// an empty array, as for the tutorial's unconditional links.
		/// </summary>
		static ConditionalInstance[] When(params BaseConditional[] conditions) =>
			Array.ConvertAll(conditions, c => new ConditionalInstance { Conditional = c });

		/// <summary>
		/// Builds four nodes chained welcome → ready → placeRoute → done. Done gets no links, so
		/// the conversation ends there.
		/// </summary>
		static ConversationData BuildTutorial()
		{
			ConversationSpeakerData dispatcher = So<ConversationSpeakerData>("Dispatcher");
			dispatcher.Name = "Dispatcher";
			dispatcher.Portrait = new Sprite();
			ConversationSpeakerData player = So<ConversationSpeakerData>("Player");
			player.IsPlayer = true;
			player.Name = "You";

			// Each node starts with empty script and link arrays rather than null, and the
			// assignments below replace them where a node needs them.
			ConversationNodeData Node(string name, ConversationSpeakerData speaker, params string[] text)
			{
				ConversationNodeData n = So<ConversationNodeData>(name);
				n.Speaker = speaker;
				n.Text = text;
				n.OnEnterScripts = new BaseAction[0];
				n.OnExitScripts = new BaseAction[0];
				n.Links = new ConversationNodeLink[0];
				return n;
			}
			ConversationNodeLink Link(ConversationNodeData to, params BaseConditional[] conditions) =>
				new ConversationNodeLink(to) { Conditions = When(conditions) };

			ActionSetHinted hintPlanets = So<ActionSetHinted>("HintPlanets");
			// Matches the "Planet" key given to the planet prefab's Hintable, so this action
			// targets planets.
			hintPlanets.Key = "Planet";
			ConditionalSelectableMode placing = Condition<ConditionalSelectableMode>("PlacingRoute");
			// The only link out of placeRoute is gated on this mode condition.
			placing.Mode = SelectionMode.CreateTradeRoute;

			ConversationNodeData welcome = Node("TutorialWelcome", dispatcher,
				"Welcome aboard. Planets want goods that other planets make.",
				"Select a planet and press R to start a trade route.");
			ConversationNodeData ready = Node("TutorialReady", player, "Understood.");
			ConversationNodeData placeRoute = Node("TutorialPlaceRoute", dispatcher, "Now click another planet to finish the route.");
			ConversationNodeData done = Node("TutorialDone", dispatcher, "Good. Buy a ship for the route and set what each stop exports.");
			welcome.OnEnterScripts = new BaseAction[] { hintPlanets };
			// Hints set on entering the welcome node are cleared when that node is left.
			welcome.OnExitScripts = new BaseAction[] { So<ActionClearHints>("ClearHints") };
			welcome.Links = new[] { Link(ready) };
			ready.Links = new[] { Link(placeRoute) };
			placeRoute.AutoContinue = true;
			placeRoute.Links = new[] { Link(done, placing) };

			ConversationData tutorial = So<ConversationData>("Tutorial");
			tutorial.Comment = "First steps: make a route.";
			tutorial.RootNode = welcome;
			return tutorial;
		}

		// The Game scene's triggers: the tutorial after two seconds, a hint once new systems can be bought.
		static ScriptController.Trigger[] BuildTriggers(GlobalData g)
		{
			// Refers to Tutorial, so BuildTutorial must have run first.
			ActionStartConversation start = So<ActionStartConversation>("StartTutorial");
			start.Conversation = Tutorial;
			ConditionalGameTime twoSeconds = Condition<ConditionalGameTime>("AfterTwoSeconds");
			twoSeconds.Time = 2;
			ConditionalPlayerHasTech charts = Condition<ConditionalPlayerHasTech>("HasStarCharts");
			// The condition's m_tech field gets the tech stored in GlobalData, so the hint follows
			// whatever NewSystemsTech holds.
			Host.SetField(charts, "m_tech", g.NewSystemsTech);
			ActionSetHinted hintSystems = So<ActionSetHinted>("HintNewSystem");
			hintSystems.Key = "NewSystem";
			return new[]
			{
				new ScriptController.Trigger { Name = "Tutorial", Conditions = When(twoSeconds), Actions = new BaseAction[] { start } },
				new ScriptController.Trigger { Name = "New systems", Conditions = When(charts), Actions = new BaseAction[] { hintSystems } },
			};
		}

		/// <summary>
		/// Adds a line renderer with the same width at both ends.
		/// </summary>
		static LineRenderer Line(GameObject go, float width)
		{
			LineRenderer line = go.AddComponent<LineRenderer>();
			line.startWidth = line.endWidth = width;
			return line;
		}

		/// <summary>
		/// The collider goes on a new child object of its own, on layer 0 unless a layer is given.
		/// </summary>
		static T Collider<T>(string name, Transform parent, int layer = 0) where T : Collider2D
		{
			GameObject go = Go(name, parent);
			go.layer = layer;
			return go.AddComponent<T>();
		}

		/// <summary>
		/// Wraps a colour in a named GlobalColor asset.
		/// </summary>
		static GlobalColor Shade(string name, Color color)
		{
			GlobalColor c = So<GlobalColor>(name);
			c.Color = color;
			return c;
		}

		static void BuildPrefabs(GlobalData g)
		{
			// Solar system: the star's particles take the system's colour.
			GameObject system = Go("SolarSystem");
			system.AddComponent<Persistence>();
			g.SystemPrefab = system.AddComponent<SolarSystem>();
			GameObject star = Go("Star", system.transform);
			star.AddComponent<Star>();
			// The glow particles hang under the star object.
			Go("Glow", star.transform).AddComponent<ParticleSystem>();

			// Planet: on the Blocking layer, so routes cannot pass through it.
			GameObject planet = Go("Planet");
			planet.layer = BlockingLayer;
			planet.AddComponent<Persistence>();
			// The planet's own collider, radius 0.5, sits on the blocking layer set just above.
			planet.AddComponent<CircleCollider2D>().radius = 0.5f;
			planet.AddComponent<SpriteRenderer>();
			Inventory inventory = planet.AddComponent<Inventory>();
			inventory.MaxStackHeight = 20;
			inventory.MaxStacksPerType = 1;
			planet.AddComponent<PlanetSurface>();
			g.PlanetPrefab = planet.AddComponent<Planet>();
			// Demands starts as an empty list rather than null.
			g.PlanetPrefab.Demands = new List<ResourceData>();
			planet.AddComponent<Animator>(); // a hint shows through its "Hinted" flag
			// This key is the one the tutorial's HintPlanets action sets.
			Host.SetField(planet.AddComponent<Hintable>(), "m_key", "Planet");

			GameObject orbit = Go("Orbit");
			Line(orbit, 0.02f);
			orbit.AddComponent<CircleRenderer>();
			g.OrbitPrefab = orbit.AddComponent<Orbit>();

			GameObject factory = Go("Factory");
			factory.AddComponent<Persistence>();
			g.FactoryPrefab = factory.AddComponent<Factory>();

			// Trade route: stops (kept inactive until placed under their route) and the lines between them.
			GameObject node = Go("TradeRouteNode");
			node.SetActive(false);
			node.AddComponent<Persistence>();
			Line(node, 0.08f);
			node.AddComponent<CircleRenderer>();
			// The lerper's second colour is the white SelectedRoute shade.
			Host.SetField(node.AddComponent<GlobalColorLerper>(), "m_color2", Shade("SelectedRoute", Color.white));
			node.AddComponent<Animator>();
			TradeRouteNode stop = node.AddComponent<TradeRouteNode>();
			node.AddComponent<UI.SelectSelfTradeRouteNode>();
			stop.AddNodeTab = Go("AddNodeTab", node.transform);
			Collider<CircleCollider2D>("Button", stop.AddNodeTab.transform).radius = 0.15f;
			// The Button made just above is the tab's only child, so GetChild(0) returns it.
			stop.AddNodeTab.transform.GetChild(0).gameObject.AddComponent<UI.AddPlanetToRouteTrigger>();
			stop.DeleteNodeTab = Go("DeleteNodeTab", node.transform);
			Collider<CircleCollider2D>("Button", stop.DeleteNodeTab.transform).radius = 0.15f;
			stop.CenterMask = Go("CenterMask", node.transform).AddComponent<SpriteMask>();
			stop.MouseProxTweenCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
			stop.DeselectedPopulatedColor = Shade("RouteWithShips", new Color(0.3f, 0.9f, 0.4f));
			stop.DeselectedUnpopulatedColor = Shade("RouteWithoutShips", new Color(0.6f, 0.6f, 0.6f));

			GameObject link = Go("TradeRouteLink");
			Line(link, 0.05f);
			UI.Field.TradeRouteLinkDisplay display = link.AddComponent<UI.Field.TradeRouteLinkDisplay>();
			BoxCollider2D mouse = Collider<BoxCollider2D>("MouseCollider", link.transform);
			mouse.size = new Vector2(1, 0.3f);
			// This thin collider is on BlockingLayer, so a link blocks like a planet. The wider
			// mouse collider stays on layer 0.
			BoxCollider2D blocking = Collider<BoxCollider2D>("BlockingCollider", link.transform, BlockingLayer);
			blocking.size = new Vector2(1, 0.05f);
			Host.SetField(display, "m_mouseCollider", mouse);
			Host.SetField(display, "m_blockingCollider", blocking);

			GameObject route = Go("TradeRoute");
			route.AddComponent<Persistence>();
			g.TradeRoutePrefab = route.AddComponent<TradeRoute>();
			// Each route prefab holds references to the node and link prefabs built above.
			Host.SetField(g.TradeRoutePrefab, "m_nodePrefab", stop);
			Host.SetField(g.TradeRoutePrefab, "m_linkPrefab", display);

			GameObject ship = Go("Spaceship");
			ship.AddComponent<Persistence>();
			ship.AddComponent<CircleCollider2D>().radius = 0.2f;
			ship.AddComponent<SpriteRenderer>();
			ship.AddComponent<Inventory>();
			g.SpaceshipPrefab = ship.AddComponent<Spaceship>();

			// The cargo particle is kept in a static field, not in GlobalData, and Scenes hands it
			// to the Game scene's pool.
			CargoParticlePrefab = Go("CargoParticle");
			CargoParticlePrefab.AddComponent<SpriteRenderer>();
			CargoParticlePrefab.AddComponent<CargoParticle>();

			// Six prefabs are listed; the orbit, link and cargo particle prefabs are left out.
			g.ObjectsList.Prefabs = new[] { system, planet, factory, route, node, ship };
		}
	}
}
