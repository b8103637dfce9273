using System;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Trade routes, ships, selection and camera, with the rules they rest on.</summary>
	public class RouteTests
	{
		static Planet A, B, C;
		static Company Me => InGameManager.Instance.PlayerCompany;
		static Selectable Selected => Selectable.SelectedObject;
		static ResourceData Res(string name) => Player.Assets.Global.AllResources.Elements.First(r => r.name == name);
		static TechnologyData Tech(string name) => Player.Assets.Global.AllTechnology.Elements.First(t => t.name == name);
		static Planet[] Stops(TradeRoute route) => route.Nodes.Select(n => n.Planet).ToArray();

		// A new game with the first system's planets laid out in a known triangle.
		static void NewGame()
		{
			World.NewGame();
			(A, B, C) = (Planet.Instances[0], Planet.Instances[1], Planet.Instances[2]);
			Vector3 o = A.Parent.transform.position;
			A.transform.position = o + new Vector3(-4, 0);
			B.transform.position = o + new Vector3(4, 0);
			C.transform.position = o + new Vector3(0, 4);
			World.Frame();
		}

		// Select a planet, R, click the next planets (a stop is extended with E as a route panel's stop row would select it).
		static TradeRoute Route(params Planet[] stops)
		{
			World.Click(stops[0]);
			World.Key(KeyCode.R);
			TradeRoute route = ((TradeRouteNode)Selected).ParentRoute;
			for (int i = 1; i < stops.Length; i++)
			{
				if (i > 1)
				{
					Selectable.SelectedObject = route.Nodes.Last();
					World.Key(KeyCode.E);
				}
				World.Click(stops[i]);
			}
			return route;
		}

		static GameObject Ui(string name, Transform parent, params Type[] components)
		{
			GameObject go = new GameObject(name);
			if (parent) go.transform.SetParent(parent, false);
			else go.SetActive(false);
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		static T Get<T>(string name) => World.Find(name).GetComponent<T>();
		static string Label(string name) => Get<Text>(name).text;

		// The route and ship panels, as a Game scene would hold them, following the global selection.
		static void Panels(ResourceData good)
		{
			GameObject panel = Ui("Panels", null, typeof(PlayerCompanySelector));
			Transform selection = Ui("Selection", panel.transform, typeof(GlobalSelectionSelector)).transform;
			Transform route = Ui("Route Panel", selection, typeof(CastSelectionToTradeRoute)).transform;
			Host.SetField(Ui("Add Ship", route, typeof(Button), typeof(AddShipButton)).GetComponent<AddShipButton>(), "m_shipType", Player.Assets.Shuttle);
			Transform row = Ui("Good", route, typeof(ResourceDisplay)).transform;
			row.GetComponent<ResourceDisplay>().SelectedObject = good;
			foreach (GoodsPolicy policy in new[] { GoodsPolicy.Export, GoodsPolicy.Import })
			{
				GameObject trigger = Ui(policy + " Trigger", row, typeof(RectTransform), typeof(TradeRouteNodesDropdownTrigger));
				Host.SetField(trigger.GetComponent<TradeRouteNodesDropdownTrigger>(), "m_policy", policy);
				Host.SetField(trigger.GetComponent<TradeRouteNodesDropdownTrigger>(), "m_attachTo", trigger.transform);
				Host.SetField(Ui(policy + " Stop", row, typeof(Text), typeof(TradeRoutePolicyDisplay)).GetComponent<TradeRoutePolicyDisplay>(), "m_policy", policy);
			}
			Transform ship = Ui("Ship Panel", selection, typeof(CastSelectionToSpaceship)).transform;
			Ui("Capacity", ship, typeof(Text), typeof(ShipCapacityDisplay));
			Ui("Speed", ship, typeof(Text), typeof(ShipMoveSpeedDisplay));
			Transform upgrades = Ui("Upgrades", ship, typeof(Populator), typeof(ShipUpgradePopulator)).transform;
			GameObject upgrade = Ui("Upgrade", upgrades, typeof(Button), typeof(UpgradeShipButton));
			upgrade.GetComponent<UpgradeShipButton>().Text = Ui("Text", upgrade.transform, typeof(Text)).GetComponent<Text>();
			panel.SetActive(true);
			World.Frame();
			World.AssertNoErrors();
		}

		[Fact]
		public void CreateRoute()
		{
			NewGame();
			World.Click(A);
			Assert.Same(A, Selected);
			World.Key(KeyCode.R);
			TradeRouteNode pending = Assert.IsType<TradeRouteNode>(Selected);
			TradeRoute route = pending.ParentRoute;
			Assert.Equal(SelectionMode.CreateTradeRoute, Selectable.CurrentMode);
			Assert.Equal(new[] { A, null }, Stops(route));
			Host.SetMousePosition(new Vector3(1300, 800));
			World.Frame();
			Assert.Equal((Vector2)InGameManager.Instance.MouseWorldPosition, (Vector2)pending.transform.position);
			World.Click(A);
			Assert.Equal(new[] { A, null }, Stops(route));
			World.Click(B);
			Assert.Equal(new[] { A, B }, Stops(route));
			Assert.Same(route, Selected);
			Assert.Equal(SelectionMode.Default, Selectable.CurrentMode);

			// Escape drops the pending stop and the one-stop route, and selects the planet again.
			World.Click(C);
			World.Key(KeyCode.R);
			World.Key(KeyCode.Escape);
			World.Frame();
			Assert.Single(UnityEngine.Object.FindObjectsOfType<TradeRoute>());
			Assert.Same(C, Selected);
			Assert.False(PauseMenu.Instance.IsVisible);

			// With Long Routes, E on the last stop extends the route; AddPlanetToRouteButton on a stop row and the
			// node's AddPlanetToRouteTrigger tab grow it from the first stop.
			Me.AddTechnology(Tech("Long Routes"));
			Selectable.SelectedObject = route[1];
			World.Key(KeyCode.E);
			World.Click(C);
			Assert.Equal(new[] { A, B, C }, Stops(route));
			GameObject row = Ui("Stop Row", null, typeof(TradeRouteNodeDisplay));
			Ui("Add Stop", row.transform, typeof(Button), typeof(AddPlanetToRouteButton));
			row.SetActive(true);
			row.GetComponent<TradeRouteNodeDisplay>().SelectedObject = route[0];
			World.Click("Add Stop");
			Assert.Equal(new[] { null, A, B, C }, Stops(route));
			World.Key(KeyCode.Escape);
			World.Click(route[2].AddNodeTab.transform.GetChild(0).gameObject.GetComponent<AddPlanetToRouteTrigger>());
			Assert.Equal(new[] { A, B, C, null }, Stops(route));
			Assert.Equal(SelectionMode.CreateTradeRoute, Selectable.CurrentMode);
			Assert.Same(route[3], Selected);
			World.Key(KeyCode.Escape);
			Assert.Equal(new[] { A, B, C }, Stops(route));

			// J / L step along the route (wrapping), I / K between the stops sharing a planet.
			Selectable.SelectedObject = route[0];
			World.Key(KeyCode.J);
			Assert.Same(route[2], Selected);
			World.Key(KeyCode.L);
			Assert.Same(route[0], Selected);
			TradeRoute second = Route(C, A);
			Selectable.SelectedObject = route[0];
			World.Key(KeyCode.K);
			Assert.Same(second[1], Selected);
			World.Key(KeyCode.I);
			Assert.Same(route[0], Selected);

			// The stop's delete action removes it.
			World.Key(KeyCode.Delete);
			World.Frame();
			Assert.Equal(new[] { B, C }, Stops(route));
			World.AssertNoErrors();
		}

		[Fact]
		public void GoodsPolicyDropdown()
		{
			NewGame();
			Panels(Res("Crystal"));
			TradeRoute route = Route(A, B);
			World.Click("Export Trigger");
			TradeRouteNodesDropdown dropdown = TradeRouteNodesDropdown.Instance;
			Assert.True(dropdown.IsVisible);
			Assert.Equal("Export From", dropdown.GetComponentInChildren<Text>().text);
			Toggle[] stops = dropdown.GetComponentsInChildren<Toggle>();
			Assert.Equal(2, stops.Length);
			World.Click(stops[0]);
			Assert.Equal(new[] { Res("Crystal") }, route[0].Exports);
			Assert.Equal("1", Label("Export Stop"));

			// Importing it at the same stop takes it off the exports; two stops show an ellipsis.
			World.Click("Import Trigger");
			Assert.Equal("Import To", dropdown.GetComponentInChildren<Text>().text);
			Assert.False(stops[0].isOn);
			World.Click(stops[0]);
			World.Click(stops[1]);
			Assert.Empty(route[0].Exports);
			Assert.Equal(new[] { Res("Crystal") }, route[1].Imports);
			Assert.Equal("", Label("Export Stop"));
			Assert.Equal("…", Label("Import Stop"));
			World.Click(stops[0]);
			Assert.Empty(route[0].Imports);
			Assert.Equal("2", Label("Import Stop"));
			World.AssertNoErrors();
		}

		[Fact]
		public void BuyShips()
		{
			NewGame();
			Panels(Res("Crystal"));
			// With no route selected it buys nothing.
			World.Click("Add Ship");
			Assert.Equal(1000, (int)Me.Money);
			TradeRoute route = Route(A, B);
			Button add = Get<Button>("Add Ship");
			Assert.True(add.interactable);
			World.Click("Add Ship");
			Spaceship ship = Assert.Single(route.Spaceships);
			Assert.Equal(900, (int)Me.Money);
			Assert.InRange((ship.transform.position - A.transform.position).magnitude, 0.9f, 1.1f);
			Assert.Equal("1/5", Label("Fleet"));

			// Disabled at the fleet cap and when the money runs short; a disabled button buys nothing.
			for (int i = 0; i < 5; i++) World.Click("Add Ship");
			Assert.Equal(5, Me.FleetSize);
			Assert.False(add.interactable);
			Assert.Equal(500, (int)Me.Money);
			Me.AddTechnology(Tech("Fleet Logistics"));
			Assert.True(add.interactable);
			Me.Pay(450);
			Assert.False(add.interactable);
			World.Click("Add Ship");
			Assert.Equal(5, Me.FleetSize);

			// With its other stop deleted and the next one still being placed, the ships come back to A and wait there.
			World.Run(1);
			Selectable.SelectedObject = route[1];
			World.Key(KeyCode.Delete);
			Selectable.SelectedObject = route[0];
			World.Key(KeyCode.E);
			World.Run(10);
			Assert.All(route.Spaceships, s => Assert.InRange((s.transform.position - A.transform.position).magnitude, 0.9f, 1.1f));
			World.Key(KeyCode.Escape);
			World.AssertNoErrors();
		}

		[Fact]
		public void ShipsDeliverGoods()
		{
			NewGame();
			ResourceData crystal = Res("Crystal");
			Panels(crystal);
			TradeRoute route = Route(A, B);
			A.Inventory.Add(crystal, 3);
			B.AddDemand(crystal);
			route[0].AddToPolicy(GoodsPolicy.Export, crystal);
			route[1].AddToPolicy(GoodsPolicy.Import, crystal);
			World.Click("Add Ship");
			Spaceship ship = route.Spaceships.First();
			int money = (int)Me.Money;
			World.Run(0.7f);
			Assert.Equal(1, ship.GetComponent<Inventory>().Count(crystal));
			Assert.NotEmpty(InGameManager.Instance.CargoParticlePool.GetComponentsInChildren<CargoParticle>(true));
			World.Run(20);
			// Every particle, to the ship and from it, has arrived and gone back to the pool.
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<CargoParticle>());
			Assert.Equal(0, A.Inventory.Count(crystal));
			Assert.Equal(0, ship.GetComponent<Inventory>().Count(crystal));
			Assert.Equal(3, Me.GetCountDelivered(crystal));
			Assert.Equal(money + 3 * crystal.Value, (int)Me.Money);
			Assert.True(B.IsDemandSatisfied(crystal));
			World.AssertNoErrors();
		}

		[Fact]
		public void ShipPanelUpgrades()
		{
			NewGame();
			Panels(Res("Crystal"));
			TradeRoute route = Route(A, B);
			World.Click("Add Ship");
			Spaceship ship = route.Spaceships.First();
			World.Click(ship);
			Assert.Same(ship, Selected);
			Assert.Equal("5", Label("Capacity"));
			Assert.Equal("100.0 Gm/hr", Label("Speed"));
			UpgradeShipButton upgrade = Get<UpgradeShipButton>("Upgrade");
			Assert.Equal("Upgrade to Freighter [250]", upgrade.Text.text);
			Assert.False(upgrade.GetComponent<Button>().interactable);
			Me.AddTechnology(Tech("Freighter Hulls"));
			Assert.True(upgrade.GetComponent<Button>().interactable);
			World.Click("Upgrade");
			Assert.Same(Player.Assets.Freighter, ship.Type);
			Assert.Equal(650, (int)Me.Money);
			Assert.Equal(350, ship.SunkCost);
			Assert.Equal("12", Label("Capacity"));
			Assert.Equal("150.0 Gm/hr", Label("Speed"));
			Assert.Null(GameObject.Find("Upgrade"));
			Me.AddTechnology(Tech("Cargo Holds"));
			Assert.Equal("18", Label("Capacity"));
			World.AssertNoErrors();
		}

		[Fact]
		public void DeleteRefunds()
		{
			NewGame();
			Panels(Res("Crystal"));
			TradeRoute route = Route(A, B);
			World.Click("Add Ship");
			World.Click("Add Ship");
			Spaceship[] ships = route.Spaceships.ToArray();
			Me.AddTechnology(Tech("Freighter Hulls"));
			World.Click(ships[1]);
			World.Click("Upgrade");
			Assert.Equal(550, (int)Me.Money);
			World.Click(ships[0]);
			World.Key(KeyCode.Delete);
			Assert.Null(Selected);
			Assert.Equal(650, (int)Me.Money);
			Assert.Equal(1, Me.FleetSize);

			// Deleting the route deletes its ship, which refunds what was paid for it and its upgrade.
			World.Click(route);
			Assert.Same(route, Selected);
			World.Key(KeyCode.Delete);
			World.Run(0.2f);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<TradeRoute>());
			Assert.Equal(0, Me.FleetSize);
			Assert.Equal(1000, (int)Me.Money);
			Assert.Empty(TradeRouteNode.Instances);
			World.AssertNoErrors();
		}

		static PointerEventData At(Vector3 world) => new PointerEventData { pointerCurrentRaycast = new RaycastResult { worldPosition = world } };

		[Fact]
		public void SelectionFeedsPanels()
		{
			NewGame();
			TradeRoute route = Route(A, B);
			GameObject panel = Ui("Selection", null, typeof(GlobalSelectionSelector));
			CastSelectionToPlanet planet = Ui("Planet", panel.transform, typeof(CastSelectionToPlanet)).GetComponent<CastSelectionToPlanet>();
			CastSelectionToTradeRoute toRoute = Ui("Route", panel.transform, typeof(CastSelectionToTradeRoute)).GetComponent<CastSelectionToTradeRoute>();
			CastSelectionToTradeRouteNode node = Ui("Node", panel.transform, typeof(CastSelectionToTradeRouteNode)).GetComponent<CastSelectionToTradeRouteNode>();
			panel.SetActive(true);
			A.gameObject.AddComponent<SelectSelfPlanet>();
			GameObject ring = Ui("Ring", null, typeof(ShowWhenSelected));
			ring.transform.SetParent(A.transform, false);
			GameObject sprite = Ui("Sprite", ring.transform);
			Host.SetField(ring.GetComponent<ShowWhenSelected>(), "m_target", sprite);
			ring.SetActive(true);

			// A click on a stop's ring selects its route; one at its centre (the planet) does not select the stop.
			World.Click(A);
			Assert.Same(A, planet.SelectedObject);
			Assert.True(sprite.activeSelf);
			Host.SendPointerEvent<IPointerClickHandler>(route[1].gameObject, At(B.transform.position));
			Assert.Same(A, Selected);
			Host.SendPointerEvent<IPointerClickHandler>(route[1].gameObject, At(B.transform.position + Vector3.right * route[1].DisplayRadius));
			Assert.Same(route, Selected);
			Assert.Same(route, toRoute.SelectedObject);
			Assert.Null(planet.SelectedObject);
			Assert.False(sprite.activeSelf);
			Selectable.SelectedObject = route[1];
			Assert.Same(route[1], node.SelectedObject);
			Assert.Same(B, planet.SelectedObject);
			Assert.False(sprite.activeSelf);

			// A ring under a stop row also follows the row's stop.
			GameObject row = Ui("Stop Row", null, typeof(TradeRouteNodeDisplay));
			GameObject mark = Ui("Mark", row.transform, typeof(ShowWhenSelected));
			GameObject shown = Ui("Shown", mark.transform);
			Host.SetField(mark.GetComponent<ShowWhenSelected>(), "m_target", shown);
			row.SetActive(true);
			row.GetComponent<TradeRouteNodeDisplay>().SelectedObject = route[0];
			Assert.False(shown.activeSelf);
			row.GetComponent<TradeRouteNodeDisplay>().SelectedObject = route[1];
			Assert.True(shown.activeSelf);

			// Hover follows pointer enter / exit; a click on empty space clears the selection.
			Host.SendPointerEvent<IPointerEnterHandler>(B.gameObject, At(B.transform.position));
			Assert.Same(B, Selectable.HoveredObject);
			Host.SendPointerEvent<IPointerExitHandler>(B.gameObject, At(B.transform.position));
			Assert.Null(Selectable.HoveredObject);
			World.Click("Background");
			Assert.Null(Selected);
			Assert.Null(node.SelectedObject);
			World.AssertNoErrors();
		}

		[Fact]
		public void CameraControls()
		{
			NewGame();
			Transform cam = CameraControl.Instance.transform;
			// The game boots with the mouse mid-screen, away from the edges: the camera stays put.
			Assert.Equal(Vector2.zero, (Vector2)cam.position);
			TradeRoute route = Route(A, B);
			Rect bounds = InGameManager.Instance.VisibleBounds;
			Selectable.SelectedObject = route[0];
			World.Key(KeyCode.L);
			World.Run(0.6f);
			Assert.Equal((Vector2)B.transform.position, (Vector2)cam.position);
			Vector3 start = cam.position;
			Host.SetKey(KeyCode.LeftArrow, true);
			World.Run(0.5f);
			Host.SetKey(KeyCode.LeftArrow, false);
			Assert.Equal(start.x - 1, cam.position.x, 2);
			Host.SetMousePosition(new Vector3(1919, 540));
			World.Run(0.5f);
			Host.SetMousePosition(new Vector3(960, 540));
			Assert.Equal(start.x, cam.position.x, 2);

			// A drag moves the world with the pointer and flings on release, slowing down.
			GameObject background = World.Find("Background");
			Host.SendPointerEvent<IPointerDownHandler>(background, At(start));
			Host.SendPointerEvent<IDragHandler>(background, new PointerEventData { delta = new Vector2(0, 20) });
			float dragged = cam.position.y;
			Assert.True(dragged < start.y);
			World.Frame();
			Host.SendPointerEvent<IEndDragHandler>(background, new PointerEventData());
			World.Run(0.1f);
			float flung = start.y - cam.position.y;
			Assert.True(flung > start.y - dragged);
			// With game time paused, a drag still flings by real time.
			Time.timeScale = 0;
			World.Frame();
			Host.SendPointerEvent<IDragHandler>(background, new PointerEventData { delta = new Vector2(0, -20) });
			dragged = cam.position.y;
			World.Frame();
			Host.SendPointerEvent<IEndDragHandler>(background, new PointerEventData());
			World.Run(0.1f);
			Time.timeScale = 1;
			Assert.True(cam.position.y > dragged);
			Host.SendPointerEvent<IPointerDownHandler>(background, At(start));
			World.Run(3);
			float rest = cam.position.y;
			World.Run(1);
			Assert.Equal(rest, cam.position.y, 1);

			// Scroll zooms, within range; panning far away stops at the visible bounds.
			Host.SendPointerEvent<IScrollHandler>(background, new PointerEventData { scrollDelta = new Vector2(0, 4) });
			World.Run(0.3f);
			Assert.Equal(-18, cam.position.z, 3);
			Host.SendPointerEvent<IScrollHandler>(background, new PointerEventData { scrollDelta = new Vector2(0, 1000) });
			World.Run(0.3f);
			Assert.Equal(-2, cam.position.z, 3);
			CameraControl.Instance.FocusOn(new Vector3(1000, -1000));
			World.Run(1);
			Assert.Equal(new Vector2(bounds.xMax, bounds.yMin), (Vector2)cam.position);
			World.AssertNoErrors();
		}

		[Fact]
		public void RouteCommitRules()
		{
			NewGame();
			// Not through a planet in the way; the error marker shows where.
			C.transform.position = (A.transform.position + B.transform.position) / 2;
			World.Click(A);
			World.Key(KeyCode.R);
			TradeRoute route = ((TradeRouteNode)Selected).ParentRoute;
			World.Click(B);
			Assert.Equal(new[] { A, null }, Stops(route));
			Assert.NotNull(GameObject.Find("Marker"));
			World.Key(KeyCode.Escape);
			C.transform.position = A.Parent.transform.position + new Vector3(0, 4);
			World.Run(0.2f);

			// Not past the company's max nodes.
			route = Route(A, B);
			Selectable.SelectedObject = route[1];
			World.Key(KeyCode.E);
			Assert.Equal(new[] { A, B }, Stops(route));
			World.Key(KeyCode.Escape);

			// Not a planet already on the route, except the other end, which closes a loop.
			Me.AddTechnology(Tech("Long Routes"));
			Selectable.SelectedObject = route[1];
			World.Key(KeyCode.E);
			World.Click(C);
			Selectable.SelectedObject = route[2];
			World.Key(KeyCode.E);
			World.Click(B);
			World.Click(C);
			Assert.Equal(new[] { A, B, C, null }, Stops(route));
			Assert.Equal(LoopBehavior.Backtrack, route.LoopType);
			World.Click(A);
			World.Frame();
			Assert.Equal(new[] { A, B, C }, Stops(route));
			Assert.Equal(LoopBehavior.Loop, route.LoopType);

			// Not the same planet, not along another route's leg.
			World.Click(A);
			World.Key(KeyCode.R);
			TradeRoute second = ((TradeRouteNode)Selected).ParentRoute;
			World.Click(A);
			World.Click(B);
			Assert.Equal(new[] { A, null }, Stops(second));
			World.Key(KeyCode.Escape);
			World.Frame();
			Assert.Single(UnityEngine.Object.FindObjectsOfType<TradeRoute>());
			World.AssertNoErrors();
		}

		// The stops a ship calls at over some seconds, one letter each (A, B, C).
		static string Calls(Spaceship ship, float seconds, Action everyFrame = null)
		{
			string calls = "";
			for (float t = 0; t < seconds; t += Player.Boot.Frame)
			{
				World.Frame();
				everyFrame?.Invoke();
				foreach ((Planet p, char c) in new[] { (A, 'A'), (B, 'B'), (C, 'C') })
					if ((ship.transform.position - p.transform.position).magnitude < 1.2f && !calls.EndsWith(c)) calls += c;
			}
			return calls;
		}

		[Fact]
		public void ShipsLoadOneAtATimeAndFollowTheLoopType()
		{
			NewGame();
			ResourceData crystal = Res("Crystal");
			Panels(crystal);
			Me.AddTechnology(Tech("Long Routes"));
			TradeRoute route = Route(A, B, C);
			A.Inventory.Add(crystal, 8);
			route[0].AddToPolicy(GoodsPolicy.Export, crystal);
			route[2].AddToPolicy(GoodsPolicy.Import, crystal);
			World.Click("Add Ship");
			Spaceship ship = route.Spaceships.First();
			Inventory hold = ship.GetComponent<Inventory>();
			World.Run(0.4f);
			Assert.Equal(0, hold.Count(crystal));
			World.Run(0.3f);
			Assert.Equal(1, hold.Count(crystal));
			World.Run(0.5f);
			Assert.Equal(2, hold.Count(crystal));
			World.Run(2);
			Assert.Equal(5, hold.Count(crystal));
			Assert.Equal(3, A.Inventory.Count(crystal));

			// Backtrack goes back the way it came; unloading at C is one item at a time too.
			int[] atC = new int[6];
			Assert.StartsWith("ABCBA", Calls(ship, 30, () => { int n = C.Inventory.Count(crystal); if (atC[n] == 0) atC[n] = Time.frameCount; }));
			for (int i = 2; i <= 5; i++) Assert.InRange(atC[i] - atC[i - 1], 14, 16);

			// Once the ends are joined, the ship goes round.
			Selectable.SelectedObject = route[2];
			World.Key(KeyCode.E);
			World.Click(A);
			Assert.Equal(LoopBehavior.Loop, route.LoopType);
			Assert.Contains("ABCABC", Calls(ship, 40));
			World.AssertNoErrors();
		}
	}
}
