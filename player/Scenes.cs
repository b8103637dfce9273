/*
 * Builds each scene's objects in code and registers each builder under the scene name that Host
 * loads. The builders read shared assets from Assets: GlobalData, the mixer, music, game triggers
 * and the cargo particle prefab. Assets.Build must therefore run before any scene is built, as
 * Boot.Start ensures. Components are wired to each other and to their child objects through
 * Host.SetField on named fields. The UI-Always root and the Boot scene's Fader are marked to
 * survive scene loads.
 */
using Scripting;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// The scenes, as the editor would have saved them: each builder makes a scene's objects.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// Boot.Start passes this name to Host.Start, so it is the first scene built.
		/// </summary>
		public const string Boot = "Boot";

		public static void Register()
		{
			Host.RegisterScene(Boot, BuildBoot);
			Host.RegisterScene("UI-Always", BuildUiAlways);
			Host.RegisterScene("MainMenu", BuildMainMenu);
			Host.RegisterScene("Game", BuildGame);
			// EmptyScene's builder creates nothing.
			Host.RegisterScene("EmptyScene", () => { });
		}

		static GameObject Go(string name, Transform parent = null)
		{
			GameObject go = new GameObject(name);
			if (parent) go.transform.SetParent(parent, false);
			return go;
		}

		static Text Label(string name, Transform parent, string text = "")
		{
			Text label = Go(name, parent).AddComponent<Text>();
			label.text = text;
			return label;
		}

		/// <summary>
		/// The label is the button's first child, which BuildGame relies on for the reply button.
		/// </summary>
		static Button NewButton(string name, Transform parent, string text)
		{
			Button button = Go(name, parent).AddComponent<Button>();
			Label("Text", button.transform, text);
			return button;
		}

		// A window: the component on an always-active root, what it shows under "Content".
		static T Window<T>(string name, Transform parent, out Transform content) where T : Component
		{
			// The window's m_content field points at the Content child, and callers add what the
			// window shows under the returned content transform.
			GameObject root = Go(name, parent);
			T window = root.AddComponent<T>();
			content = Go("Content", root.transform).transform;
			Host.SetField(window, "m_content", content.gameObject);
			return window;
		}

		static void NewCamera(float z)
		{
			Go("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, z);
		}

		/// <summary>
		/// Reads Assets.Global, so Assets.Build must already have run.
		/// </summary>
		static void BuildBoot()
		{
			GameObject manager = Go("GlobalManager");
			GlobalManager globalManager = manager.AddComponent<GlobalManager>();
			globalManager.UiAudioSource = manager.AddComponent<AudioSource>();
			globalManager.GlobalData = Assets.Global;

			// The splash fades through this Fader before UI-Always has loaded, so it lives here and
			// is kept across loads like the UI-Always objects.
			GameObject fader = Go("Fader");
			Host.SetField(fader.AddComponent<Fader>(), "m_image", fader.AddComponent<Image>());
			Object.DontDestroyOnLoad(fader);

			Go("FrontEndController").AddComponent<FrontEndController>();
			Go("Logo").AddComponent<Image>().sprite = new Sprite();
			// This camera sits at z -10 like the main menu's, while the Game scene's camera sits
			// at -20.
			NewCamera(-10);
		}

		static void BuildUiAlways()
		{
			Transform root = Go("UI-Always").transform;
			// Everything built below is a child of this root, so all of it survives scene loads
			// with it.
			Object.DontDestroyOnLoad(root.gameObject);

			Transform content;
			GameObject loading = Go("LoadingScreen", root);
			CanvasGroup cover = Go("Content", loading.transform).AddComponent<CanvasGroup>();
			Label("Text", cover.transform, "Loading...");
			// The loading text starts inactive. LoadingScreen's m_content gets the CanvasGroup,
			// not a GameObject as Window would set.
			cover.gameObject.SetActive(false);
			Host.SetField(loading.AddComponent<LoadingScreen>(), "m_content", cover);

			ConfirmBoxWindow confirm = Window<ConfirmBoxWindow>("ConfirmBoxWindow", root, out content);
			Host.SetField(confirm, "m_mainText", Label("Message", content));
			Host.SetField(confirm, "m_affirmButton", NewButton("Yes", content, "OK"));
			Host.SetField(confirm, "m_negativeButton", NewButton("No", content, "Cancel"));

			Window<PauseMenu>("PauseMenu", root, out content);
			Label("Title", content, "Paused");
			NewButton("Save", content, "Save").gameObject.AddComponent<SaveButton>();
			NewButton("Quit to Menu", content, "Quit to Menu").gameObject.AddComponent<QuitButton>().Mode = QuitButton.QuitMode.ToMenu;
			NewButton("Quit to Desktop", content, "Quit to Desktop").gameObject.AddComponent<QuitButton>().Mode = QuitButton.QuitMode.ToDesktop;

			LoadMenu loadMenu = Window<LoadMenu>("LoadMenu", root, out content);
			Label("Title", content, "Saved Games");
			// The Close button is bound to the Hide method of this LoadMenu instance.
			NewButton("Close", content, "Close").onClick.AddListener(loadMenu.Hide);
			Transform saves = Go("Saves", content).transform;
			saves.gameObject.AddComponent<SaveGamePopulator>();
			// The row the populator clones for each save.
			Transform row = Go("Save Row", saves).transform;
			SaveGameDisplay display = row.gameObject.AddComponent<SaveGameDisplay>();
			Label("SaveTime", row).gameObject.AddComponent<SaveGameMetadataSaveTimeLabel>();
			Label("SaveType", row).gameObject.AddComponent<SaveGameMetadataSaveTypeLabel>();
			Go("Color", row).AddComponent<Image>().gameObject.AddComponent<SaveMetadataColorDisplay>();
			Button load = NewButton("Load Game", row, "Load");
			load.gameObject.AddComponent<SaveGameLoadButton>();
			Button save = NewButton("Save Game", row, "Save");
			save.gameObject.AddComponent<SaveGameSaveButton>();
			Button delete = NewButton("Delete Save", row, "Delete");
			delete.gameObject.AddComponent<SaveGameDeleteButton>();
			// The row's display keeps its three buttons by GameObject.
			Host.SetField(display, "m_loadButton", load.gameObject);
			Host.SetField(display, "m_saveButton", save.gameObject);
			Host.SetField(display, "m_deleteButton", delete.gameObject);

			Window<TechTree>("TechTree", root, out content);
			Label("Title", content, "Research");

			TradeRouteNodesDropdown dropdown = Window<TradeRouteNodesDropdown>("TradeRouteNodesDropdown", root, out content);
			Host.SetField(dropdown, "m_title", Label("Title", content));
			Transform stops = Go("Stops", content).transform;
			Host.SetField(dropdown, "m_populator", stops.gameObject.AddComponent<Populator>());
			// The stop template is a label that also carries a Toggle, a BaseToggle and the node
			// toggle.
			GameObject stop = Label("Stop", stops).gameObject;
			stop.AddComponent<Toggle>();
			stop.AddComponent<BaseToggle>();
			stop.AddComponent<TradeRouteNodesDropdownNodeToggle>();

			GameObject options = Go("OptionsManager", root);
			options.AddComponent<OptionsManager>().GameMixer = Assets.Mixer;
			GameObject music = Go("MusicManager", root);
			music.AddComponent<AudioSource>();
			// The music manager gets a single track.
			music.AddComponent<MusicManager>().m_tracks = new[] { Assets.Music };
			Go("DragManager", root).AddComponent<DragManager>();
			GameObject marker = Go("ConnectionRaycastErrorMarker", root);
			GameObject cross = Go("Marker", marker.transform);
			cross.AddComponent<SpriteRenderer>();
			// The marker child starts inactive and is handed to ConnectionRaycastErrorMarker.
			cross.SetActive(false);
			Host.SetField(marker.AddComponent<ConnectionRaycastErrorMarker>(), "m_marker", cross);
		}

		static void BuildMainMenu()
		{
			Transform menu = Go("Main Menu").transform;
			// A scene's OnClick would call GlobalManager.NewGame and LoadMenu.Show the same way.
			NewButton("New Game", menu, "New Game").onClick.AddListener(() => GlobalManager.Instance.NewGame());
			NewButton("Continue", menu, "Continue").gameObject.AddComponent<ContinueButton>();
			// Opens LoadMenu in Load mode.
			NewButton("Load", menu, "Load").onClick.AddListener(() => LoadMenu.Instance.Show(LoadMenuMode.Load));
			NewButton("Quit", menu, "Quit").gameObject.AddComponent<QuitButton>().Mode = QuitButton.QuitMode.ToDesktop;
			Label("Version", menu).gameObject.AddComponent<VersionNumberDisplay>();
			NewCamera(-10);
		}

		static void BuildGame()
		{
			// Saved objects with no prefab are found again by name when a save is loaded.
			GameObject companyObject = Go("Player Company");
			companyObject.AddComponent<Persistence>();
			Company company = companyObject.AddComponent<Company>();
			company.DisplayName = "Player Company";

			GameObject pool = Go("Cargo Particles");
			GameObjectPool cargo = pool.AddComponent<GameObjectPool>();
			// The pool clones the cargo particle prefab from Assets, which is not among the
			// save-load prefabs.
			Host.SetField(cargo, "m_prefab", Assets.CargoParticlePrefab);

			GameObject cameraObject = Go("Main Camera");
			// At z -20 this camera sits farther back than the -10 cameras of the Boot and main
			// menu scenes.
			cameraObject.transform.position = new Vector3(0, 0, -20);
			Camera camera = cameraObject.AddComponent<Camera>();
			CameraControl cameraControl = cameraObject.AddComponent<CameraControl>();
			// Behind everything: clicks on empty space clear the selection, scrolling zooms.
			GameObject background = Go("Background", cameraObject.transform);
			// Local z 50 puts the background at world z 30. Its 10000 by 10000 collider covers the
			// whole view.
			background.transform.localPosition = new Vector3(0, 0, 50);
			background.AddComponent<BoxCollider2D>().size = new Vector2(10000, 10000);
			background.AddComponent<FallbackCollider>();
			Host.SetField(cameraControl, "m_fallbackCollider", background);

			GameObject managerObject = Go("InGameManager");
			managerObject.AddComponent<Persistence>();
			InGameManager manager = managerObject.AddComponent<InGameManager>();
			Host.SetField(manager, "m_playerCompany", company);
			Host.SetField(manager, "m_mainCamera", camera);
			Host.SetField(manager, "m_cargoParticlePool", cargo);
			// Four system costs are given, and the first is zero.
			Host.SetField(manager, "m_systemCosts", new[] { 0, 500, 1500, 4000 });

			Go("InputManager").AddComponent<InputManager>();
			Go("PlayerActions").AddComponent<PlayerActions>();
			GameObject conversations = Go("ConversationManager");
			conversations.AddComponent<Persistence>();
			conversations.AddComponent<ConversationManager>();
			GameObject scripts = Go("ScriptController");
			scripts.AddComponent<Persistence>();
			// The Game scene's triggers are the shared array from Assets.GameTriggers.
			Host.SetField(scripts.AddComponent<ScriptController>(), "m_triggers", Assets.GameTriggers);

			Transform hud = Go("HUD").transform;
			hud.gameObject.AddComponent<PlayerCompanySelector>();
			Label("Money", hud).gameObject.AddComponent<CompanyMoneyDisplay>();
			Label("Income", hud).gameObject.AddComponent<CompanyIncomeRateDisplay>();
			Label("Fleet", hud).gameObject.AddComponent<CompanyFleetSizeDisplay>();
			Label("Research", hud).gameObject.AddComponent<CompanyTechResourceDisplay>();

			// The conversation panel: the current line, Continue, and the player's reply.
			Transform panel = Go("ConversationPanel").transform;
			panel.gameObject.AddComponent<ActiveConversationSelector>();
			Transform line = Go("Line", panel).transform;
			line.gameObject.AddComponent<ConversationCurrentNodeLineSelector>();
			Label("Text", line).gameObject.AddComponent<ConversationNodeLineTextDisplay>();
			NewButton("Continue", panel, "Continue").gameObject.AddComponent<ConversationContinueButton>();
			Button reply = NewButton("Reply", panel, "Reply");
			// GetChild(0) is the "Text" label that NewButton added, so the response button targets
			// the reply's label.
			Host.SetField(reply.gameObject.AddComponent<ConversationResponseButton>(), "m_target", reply.transform.GetChild(0).gameObject);
		}
	}
}
