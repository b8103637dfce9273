/*
 * Tests the tutorial conversation, scripted triggers, conversation link and auto-continue rules,
 * conditionals and hint actions against a running game. BuildPanel adds selector objects under the
 * scene's ConversationPanel and picks up its existing texts and buttons; after each save and
 * reload the tests build it again. Conversation graphs, conditionals and actions are
 * ScriptableObjects created in code through So and wired by hand. Load saves to a file and loads
 * that same file, so state that survives it has passed through a real save. Hints are read through
 * each object's Animator "Hinted" bool.
 */
using System.Linq;
using Scripting;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class TutorialTests
	{
		/// <summary>
		/// Expected lines that the tutorial shows more than once, before and after a load.
		/// </summary>
		const string Welcome2 = "Select a planet and press R to start a trade route.";
		const string Done = "Good. Buy a ship for the route and set what each stop exports.";

		// The Game scene's conversation panel, with the last NPC line and the current node added under
		// it as a scene could hold them.
		class Panel
		{
			/// <summary>
			/// Line is the scene's current-line text and NpcLine is the text under the added
			/// last-NPC-line selector.
			/// </summary>
			public Text Line, NpcLine;
			public ConversationCurrentNodeSelector Node;
			public Button Continue, Response;
		}

		/// <summary>
		/// The new object is parented with worldPositionStays false, which keeps its local
		/// transform values; if no parent is given, it stays at the scene root.
		/// </summary>
		static T Add<T>(string name, Component parent) where T : Component
		{
			GameObject go = new GameObject(name);
			if (parent) go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}

		/// <summary>
		/// Puts the Text and a ConversationNodeLineTextDisplay on one child of the selector; the
		/// tests then read this Text as the selector's node line.
		/// </summary>
		static Text LineText(Component selector)
		{
			Text text = Add<Text>("Text", selector);
			text.gameObject.AddComponent<ConversationNodeLineTextDisplay>();
			return text;
		}

		static Panel BuildPanel()
		{
			Transform root = World.Find("ConversationPanel").transform;
			return new Panel
			{
				Line = World.Find("Line").GetComponentInChildren<Text>(),
				NpcLine = LineText(Add<ConversationLastNpcNodeLineSelector>("NpcLine", root)),
				Node = Add<ConversationCurrentNodeSelector>("Node", root),
				Continue = World.Find("Continue").GetComponent<Button>(),
				Response = World.Find("Reply").GetComponent<Button>(),
			};
		}

		// The HUD's New System button, hinted under the "NewSystem" key.
		static Hintable NewSystemButton()
		{
			Button button = Add<Button>("New System", World.Find("HUD").transform);
			// The Animator is needed because Hinted reads its "Hinted" bool, and the hint
			// presumably sets that bool.
			button.gameObject.AddComponent<Animator>();
			Hintable hint = button.gameObject.AddComponent<Hintable>();
			hint.Key = "NewSystem";
			return hint;
		}

		/// <summary>
		/// Throws if the component has no Animator.
		/// </summary>
		static bool Hinted(Component c) => c.GetComponent<Animator>().GetBool("Hinted");

		static T So<T>(System.Action<T> set = null) where T : ScriptableObject
		{
			T o = ScriptableObject.CreateInstance<T>();
			set?.Invoke(o);
			return o;
		}

		/// <summary>
		/// Saves to the file and loads it back, then runs three units for the load to finish; game
		/// time keeps running.
		/// </summary>
		static void Load(string file)
		{
			SaveLoad.Save(file, SaveType.Manual);
			GlobalManager.Instance.LoadGame(file);
			World.Run(3);
		}

		/// <summary>
		/// Selecting the first planet and pressing R enters the placing mode, with a TradeRouteNode
		/// selected, as Conditionals_TrueAndFalse checks.
		/// </summary>
		static void StartRoute()
		{
			World.Click(Planet.Instances[0]);
			World.Key(KeyCode.R);
			World.Frame();
		}

		[Fact]
		public void TutorialConversation_AdvancesEndsAndSurvivesLoad()
		{
			World.NewGame();
			Panel p = BuildPanel();
			World.Run(1);
			Assert.Equal("Welcome aboard. Planets want goods that other planets make.", p.Line.text);
			Assert.Equal(Player.Assets.Tutorial.RootNode, p.Node.SelectedObject);
			// At the start every planet is hinted.
			Assert.All(Planet.Instances, planet => Assert.True(Hinted(planet)));
			// The reply shows once the dispatcher's last line is read.
			Assert.False(p.Response.interactable);
			World.Click(p.Continue);
			Assert.Equal(Welcome2, p.Line.text);
			// The reply becomes the current line, the NPC line stays on the dispatcher's last
			// line, and the planet hints are gone.
			World.Click(p.Response);
			Assert.Equal("Understood.", p.Line.text);
			Assert.Equal(Welcome2, p.NpcLine.text);
			Assert.DoesNotContain(Planet.Instances, Hinted);
			World.Click(p.Continue);
			Assert.Equal("Now click another planet to finish the route.", p.Line.text);
			// Starting a route is what moves the tutorial on to the Done line.
			StartRoute();
			Assert.Equal(Done, p.Line.text);
			World.Key(KeyCode.Escape);

			// Saved mid-conversation: after the load, both the current line and the last NPC line
			// are back on Done.
			Load("tutorial.sav");
			p = BuildPanel();
			Assert.Equal(Done, p.Line.text);
			Assert.Equal(Done, p.NpcLine.text);
			World.Click(p.Continue);
			// One more Continue ends the tutorial, which leaves an empty line and no active
			// conversation.
			Assert.Equal("", p.Line.text);
			Assert.Empty(ConversationManager.Instance.ActiveConversations);
			World.AssertNoErrors();
		}

		[Fact]
		public void ScriptedTriggers_FireOnceAndStayFiredAfterLoad()
		{
			World.NewGame();
			// The button is added before the first run so that a trigger would find it, yet it
			// stays unhinted until the tech is researched.
			Hintable newSystem = NewSystemButton();
			World.Run(1);
			Assert.Single(ConversationManager.Instance.ActiveConversations);
			Assert.False(Hinted(newSystem));
			Company company = InGameManager.Instance.PlayerCompany;
			// Five points of tech resource 0 are enough to research NewSystemsTech here.
			company.AddTechResource(0, 5);
			company.ResearchTechnology(Player.Assets.Global.NewSystemsTech);
			World.Frame();
			Assert.True(Hinted(newSystem));
			Hintable.SetByKey("NewSystem", false);
			// After the hint is cleared by key, three more units pass without the trigger setting
			// it again.
			World.Run(3);
			Assert.False(Hinted(newSystem));
			Assert.Single(ConversationManager.Instance.ActiveConversations);

			// Planet hints are cleared before the save, so any hint seen after the load would have
			// to come from a script that fired again.
			Hintable.SetByKey("Planet", false);
			Load("scripts.sav");
			// The button is created again after the load and must still be unhinted, so the fired
			// trigger was kept in the save.
			newSystem = NewSystemButton();
			World.Run(1);
			Assert.False(Hinted(newSystem));
			// Nor does the enter script of the conversation's current node.
			Assert.DoesNotContain(Planet.Instances, Hinted);
			Assert.Single(ConversationManager.Instance.ActiveConversations);
			World.AssertNoErrors();
		}

		[Fact]
		public void Conversation_ResponsesAutoContinueAndEnd()
		{
			World.NewGame();
			Panel p = BuildPanel();
			World.Run(1);
			// Clearing the tutorial's current node leaves only the conversation built below; at
			// the end the active list is empty.
			ConversationManager.Instance.ActiveConversations[0].CurrentNode = null;
			ConversationSpeakerData npc = So<ConversationSpeakerData>(), you = So<ConversationSpeakerData>(s => s.IsPlayer = true);
			// Each node starts with no links; the links are set after all the nodes exist so they
			// can point at each other.
			ConversationNodeData Node(ConversationSpeakerData speaker, params string[] text) =>
				So<ConversationNodeData>(n => { n.Speaker = speaker; n.Text = text; n.Links = new ConversationNodeLink[0]; });
			// Each conditional is wrapped in a ConditionalInstance; a link with no conditionals
			// has an empty list.
			ConversationNodeLink Link(ConversationNodeData to, params BaseConditional[] when) =>
				new ConversationNodeLink(to) { Conditions = when.Select(c => new ConditionalInstance { Conditional = c }).ToArray() };
			// placing keeps the default Mode of a new ConditionalSelectableMode, which
			// Conditionals_TrueAndFalse shows is true after pressing R; idle checks
			// SelectionMode.Default.
			ConditionalSelectableMode placing = So<ConditionalSelectableMode>(), idle = So<ConditionalSelectableMode>(c => c.Mode = SelectionMode.Default);
			ConversationNodeData ask = Node(npc, "Ready?"), yes = Node(you, "Yes."), wait = Node(npc, "Waiting", "Start a route."),
				placed = Node(npc, "Placed."), idled = Node(npc, "Idle."), end = Node(npc, "Bye.");
			// The graph runs ask, then the player's yes, then wait, then placed (only in placing
			// mode), then end.
			ask.Links = new[] { Link(yes) };
			yes.Links = new[] { Link(wait) };
			wait.AutoContinue = true;
			wait.Links = new[] { Link(placed, placing) };
			placed.Links = new[] { Link(end) };
			// end sets the "Planet" hint when it is left, so planets are unhinted while "Bye."
			// shows and hinted after it.
			end.OnExitScripts = new BaseAction[] { So<ActionSetHinted>(a => a.Key = "Planet") };
			ConversationData data = So<ConversationData>(d => d.RootNode = ask);
			So<ActionStartConversation>(a => a.Conversation = data).Fire();
			World.Frame();
			Assert.Equal("Ready?", p.Line.text);
			World.Click(p.Continue);
			// Continue does not leave "Ready?" because the next node is the player's; only the
			// reply button moves on.
			Assert.Equal("Ready?", p.Line.text);
			World.Click(p.Response);
			Assert.Equal("Yes.", p.Line.text);
			// After the reply, the NPC line still shows the last NPC node's text.
			Assert.Equal("Ready?", p.NpcLine.text);
			World.Click(p.Continue);
			World.Run(1);
			Assert.Equal("Waiting", p.Line.text);
			World.Click(p.Continue);
			World.Run(1);
			World.Click(p.Continue);
			Assert.Equal("Start a route.", p.Line.text);
			// wait auto-continues: once its link condition holds, "Placed." shows without a click.
			StartRoute();
			Assert.Equal("Placed.", p.Line.text);
			World.Click(p.Continue);
			Assert.Equal("Bye.", p.Line.text);
			Assert.DoesNotContain(Planet.Instances, Hinted);
			World.Click(p.Continue);
			Assert.Equal("", p.Line.text);
			Assert.Equal("", p.NpcLine.text);
			// When the conversation ends, both lines are empty and the node selector holds
			// nothing.
			Assert.Null(p.Node.SelectedObject);
			Assert.All(Planet.Instances, planet => Assert.True(Hinted(planet)));
			Assert.Empty(ConversationManager.Instance.ActiveConversations);

			// Escape leaves the placing mode, so only the idle link and the plain link to end can
			// hold.
			World.Key(KeyCode.Escape);
			// With placing false, idle true and end unconditional, the idle link is taken even
			// though the end link has no condition.
			wait.Links = new[] { Link(placed, placing), Link(idled, idle), Link(end) };
			So<ActionStartConversation>(a => a.Conversation = data).Fire();
			World.Click(p.Response);
			World.Click(p.Continue);
			World.Click(p.Continue);
			Assert.Equal("Idle.", p.Line.text);
			World.AssertNoErrors();
		}

		[Fact]
		public void Conditionals_TrueAndFalse()
		{
			World.NewGame();
			Company company = InGameManager.Instance.PlayerCompany;
			Planet planet = Planet.Instances.First(x => x.ProducedResources.Any());
			ResourceData made = planet.ProducedResources.First();

			// The condition waits for one unit past the current elapsed time, and running 1.2
			// passes it.
			ConditionalGameTime time = So<ConditionalGameTime>(c => c.Time = InGameManager.Instance.GameTimeElapsed + 1);
			Assert.False(time.Evaluate());
			World.Run(1.2f);
			Assert.True(time.Evaluate());

			// The tech is set through the private m_tech field.
			ConditionalPlayerHasTech tech = So<ConditionalPlayerHasTech>(c => Host.SetField(c, "m_tech", Player.Assets.Global.NewSystemsTech));
			Assert.False(tech.Evaluate());
			company.AddTechResource(0, 5);
			company.ResearchTechnology(Player.Assets.Global.NewSystemsTech);
			Assert.True(tech.Evaluate());

			ConditionalSelectedPlanet selected = So<ConditionalSelectedPlanet>(c => c.Produces = made);
			// The biome chosen is any biome other than the selected planet's, so this filter fails
			// on that planet.
			ConditionalSelectedPlanet otherBiome = So<ConditionalSelectedPlanet>(c => c.Biome = Player.Assets.Global.AllBiomes.Elements.First(b => b != planet.Biome));
			Assert.False(selected.Evaluate());
			World.Click(planet);
			Assert.True(selected.Evaluate());
			Assert.False(otherBiome.Evaluate());
			// A brand-new resource is demanded by no planet, so a filter on it fails.
			Assert.False(So<ConditionalSelectedPlanet>(c => c.Demands = So<ResourceData>()).Evaluate());

			ConditionalSelectableMode placing = So<ConditionalSelectableMode>();
			ConditionalPlanetPolicyConfigured export = So<ConditionalPlanetPolicyConfigured>(c => { c.Resource = made; c.Policy = GoodsPolicy.Export; });
			Assert.False(placing.Evaluate());
			Assert.False(export.Evaluate());
			// Pressing R enters the placing mode and moves the selection to a route node, so the
			// selected-planet condition turns false.
			World.Key(KeyCode.R);
			Assert.True(placing.Evaluate());
			Assert.False(selected.Evaluate());
			((TradeRouteNode)Selectable.SelectedObject).ParentRoute.Nodes[0].AddToPolicy(GoodsPolicy.Export, made);
			// True once the first stop of the new route exports the made resource.
			Assert.True(export.Evaluate());
			export.PlanetFilter = otherBiome;
			// With a planet filter the selected planet fails, the export condition is false too.
			Assert.False(export.Evaluate());
			export.PlanetFilter = null;
			export.Policy = GoodsPolicy.Import;
			Assert.False(export.Evaluate());
			World.Key(KeyCode.Escape);
			Assert.False(placing.Evaluate());
			World.AssertNoErrors();
		}

		[Fact]
		public void Hints_SetClearFocusAndDoNotCarryIntoTheNextGame()
		{
			World.NewGame();
			World.Run(1);
			Hintable.ClearAllHints();
			So<ActionSetHinted>(a => a.Key = "Planet").Fire();
			Assert.All(Planet.Instances, planet => Assert.True(Hinted(planet)));
			// A Hintable created after the hint was set picks it up as soon as its Key is
			// assigned.
			Hintable late = NewSystemButton();
			late.Key = "Planet";
			Assert.True(Hinted(late));
			So<ActionSetHinted>(a => { a.Key = "Planet"; a.State = false; }).Fire();
			Assert.DoesNotContain(Planet.Instances, Hinted);

			Planet target = Planet.Instances.Last();
			ActionFocusOnPlanet focus = So<ActionFocusOnPlanet>(a => a.Filter = So<ConditionalSelectedPlanet>(f => f.Biome = target.Biome));
			// The camera goes to the first planet in Planet.Instances that matches the filter,
			// which may not be target.
			Planet first = Planet.Instances.First(focus.Filter.Evaluate);
			focus.Fire();
			World.Run(1);
			Vector3 camera = InGameManager.Instance.MainCamera.transform.position;
			// The cast to Vector2 drops z, so only the x and y of the camera are compared.
			Assert.True(((Vector2)(first.transform.position - camera)).magnitude < 0.01f);
			// Focusing also hints the focused planet and no other.
			Assert.Equal(Planet.Instances.Select(x => x == first), Planet.Instances.Select(Hinted));
			focus.Filter.Biome = null;
			focus.Filter.Demands = So<ResourceData>();
			focus.Fire();
			World.Run(1);
			// When no planet matches the filter, firing the action leaves the camera where it was.
			Assert.Equal(camera, InGameManager.Instance.MainCamera.transform.position);

			So<ActionSetHinted>(a => a.Key = "NewSystem").Fire();
			So<ActionClearHints>().Fire();
			Assert.DoesNotContain(Planet.Instances, Hinted);
			So<ActionSetHinted>(a => a.Key = "NewSystem").Fire();
			// A hint set just before NewGame does not carry over: a button created in the new game
			// starts unhinted.
			World.NewGame();
			Assert.False(Hinted(NewSystemButton()));
			World.AssertNoErrors();
		}
	}
}
