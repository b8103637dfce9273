/*
 * Runs end-to-end checks of booting, the main menu, starting a new game, quit confirmations,
 * Escape handling, the console-driven player and audio options. Each test first puts the world
 * into a known state with World.ToMainMenu, World.NewGame or Host.Reset. It then steps frames or
 * simulated seconds and inspects loaded scenes, singletons and UI objects looked up by name. Most
 * tests end with World.AssertNoErrors, so an error logged during the run fails them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class MenuTests
	{
		/// <summary>
		/// A name that is not loaded yields an invalid scene whose isLoaded is false, so this
		/// returns false rather than throwing.
		/// </summary>
		static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

		/// <summary>
		/// Alpha of the Fader image; 0 means the fade has fully cleared the screen.
		/// </summary>
		static float Cover => World.Find("Fader").GetComponent<Image>().color.a;

		[Fact]
		public void Boot_ShowsLogoThenFadesIntoMainMenu()
		{
			World.ToMainMenu();
			Assert.True(Loaded("MainMenu") && !Loaded("Boot"));
			Assert.NotNull(LoadMenu.Instance);
			Assert.Equal(0, Cover);
			Assert.True(SteamUtilities.IsInitialized);
			// The result is discarded; the call only looks the button up by name.
			World.Find("New Game");
			World.AssertNoErrors();

			// Any key cuts the logo short.
			Host.Reset();
			// One second in, the logo is still up; Space plus 0.7 s then has to reach MainMenu.
			Player.Boot.Start();
			World.Run(1);
			Assert.NotNull(GameObject.Find("Logo"));
			World.Key(KeyCode.Space);
			World.Run(0.7f);
			Assert.True(Loaded("MainMenu"));
		}

		[Fact]
		public void NewGame_GeneratesFirstSystem_AndUnlocksBootGame()
		{
			// Clearing stats first means the BOOT_GAME check below can only pass from this run's
			// new game.
			SaveTests.ClearSteamStats();
			World.NewGame();
			InGameManager game = InGameManager.Instance;
			Assert.NotEqual(Guid.Empty, game.PlaythroughId);
			Assert.Equal(GlobalManager.Instance.GlobalData.NewGameMoney, (int)game.PlayerCompany.Money);
			Assert.True(Loaded("Game") && !Loaded("MainMenu"));
			Assert.Equal(0, LoadingScreen.Instance.VisibleAmount);
			SolarSystem system = Assert.Single(SolarSystem.Instances);
			Assert.Equal(3, Planet.Instances.Count);
			Assert.Equal(3, system.GetComponentsInChildren<Orbit>().Length);
			Assert.All(Planet.Instances, p =>
			{
				Assert.Same(system, p.Parent);
				// Each planet's name is the system's name, a space, then more text.
				Assert.StartsWith(system.DisplayName + " ", p.DisplayName);
				Assert.NotNull(p.Biome);
				Assert.NotEmpty(p.ProducedProduceables);
			});
			// A planet may be left without demand when it makes or uses every good of its level.
			Assert.Contains(Planet.Instances, p => p.Demands.Count > 0);
			Assert.True(SteamUserStats.GetAchievement("BOOT_GAME", out bool unlocked) && unlocked);
			World.AssertNoErrors();
		}

		[Fact]
		public void QuitButtons_AskInGame_ThenGoToMenuOrDesktop()
		{
			World.NewGame();
			World.Key(KeyCode.Escape);
			World.Click("Quit to Desktop");
			Assert.StartsWith("Quit the game?", World.Find("Message").GetComponent<Text>().text);
			World.Click("No");
			// Answering No leaves no quit request behind.
			Assert.False(Host.QuitRequested);
			World.Click("Quit to Menu");
			World.Click("Yes");
			World.Run(2);
			Assert.True(Loaded("MainMenu") && !Loaded("Game"));
			Assert.True(InGameManager.Instance == null);
			Assert.False(PauseMenu.Instance.IsVisible);
			Assert.Equal(0, Cover);
			// From the main menu, Quit requests the quit without opening a confirm box.
			World.Click("Quit");
			Assert.False(ConfirmBoxWindow.Instance.IsVisible);
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void Escape_TogglesPauseMenu_Boxes_AndPlanetManagement()
		{
			World.NewGame();
			Assert.False(PauseMenu.Instance.IsVisible);
			World.Key(KeyCode.Escape);
			Assert.True(PauseMenu.Instance.IsVisible);
			// The frame puts the two Escape presses in different frames.
			World.Frame();
			World.Key(KeyCode.Escape);
			Assert.False(PauseMenu.Instance.IsVisible);

			var answers = new List<bool>();
			// Yes reports true and No false. Since two answers are expected, each subscription
			// lasts only for the box shown after it, which is why it is added again.
			ConfirmBoxWindow.Instance.OnBoxClosed += answers.Add;
			ConfirmBoxWindow.Instance.Show("Notice", "OK");
			// A box given only a Yes label has no No button.
			Assert.Null(GameObject.Find("No"));
			World.Click("Yes");
			ConfirmBoxWindow.Instance.OnBoxClosed += answers.Add;
			ConfirmBoxWindow.Instance.Show("Sure?", "Go", "Stay");
			Assert.Equal("Stay", World.Find("No").GetComponentInChildren<Text>().text);
			World.Click("No");
			Assert.Equal(new[] { true, false }, answers);
			Assert.False(ConfirmBoxWindow.Instance.IsVisible);

			PlanetManagementTab tab = new GameObject("PlanetManagementTab").AddComponent<PlanetManagementTab>();
			Button toggle = new GameObject("Manage").AddComponent<Button>();
			toggle.gameObject.AddComponent<PlanetManagementToggleButton>();
			// The tab starts visible, so the first click hides it and the second shows it again.
			World.Click(toggle);
			Assert.False(tab.IsVisible || tab.gameObject.activeSelf);
			World.Click(toggle);
			Assert.True(tab.IsVisible && tab.gameObject.activeSelf);
		}

		[Fact]
		public void Player_KeyTypedOnTwoLines_IsPressedTwice()
		{
			_ = World.Root; // the tests' cloud and data folders
			Host.Reset();
			TextWriter console = Console.Out;
			StringWriter screen = new StringWriter();
			// Each line is one command. After the first Escape the screen shows Paused, and the
			// second Escape closes the menu, so Paused appears once.
			Console.SetIn(new StringReader("wait 5\nclick New Game\nwait 5\nkey Escape\nscreen\nkey Escape\nscreen\nquit\n"));
			Console.SetOut(screen);
			try { Player.Program.Main(); }
			finally { Console.SetOut(console); }
			string[] lines = screen.ToString().Split('\n').Select(l => l.Trim()).ToArray();
			Assert.Equal(1, lines.Count(l => l == "Paused"));
			Assert.Equal(2, lines.Count(l => l == "0/5"));
		}

		[Fact]
		public void Volumes_KeptAcrossRuns_MusicPlaysOn_VersionShown()
		{
			World.ToMainMenu();
			Assert.Matches(@"^v\d+\.\d+\.\d+$", World.Find("Version").GetComponent<Text>().text);
			OptionsManager.Instance.SetVolumeParameter("MusicVolume", 0.3f);
			// Compared to 3 decimal places.
			Assert.Equal(0.3f, OptionsManager.Instance.GetVolumeParameter("MusicVolume"), 3);
			// A new run starts with a fresh mixer; only PlayerPrefs remembers.
			Player.Assets.Mixer.SetFloat("MusicVolume", 0);
			World.ToMainMenu();
			Assert.Equal(0.3f, OptionsManager.Instance.GetVolumeParameter("MusicVolume"), 3);
			Assert.Equal(1f, OptionsManager.Instance.GetVolumeParameter("EffectsVolume"), 3);
			OptionsManager.Instance.SetVolumeParameter("MusicVolume", 1);

			AudioSource music = World.Find("MusicManager").GetComponent<AudioSource>();
			Assert.Same(Player.Assets.Music, music.clip);
			Assert.True(music.time > 0);
			// Runs one second past the clip's end, so a small time shows playback went on rather
			// than stopping.
			World.Run(Player.Assets.Music.length - music.time + 1);
			Assert.InRange(music.time, 0.01f, 1.5f);

			// With several tracks the next one is never the one that just ended.
			AudioClip a = AudioClip.Create("A", 1000, 1, 1000, false), b = AudioClip.Create("B", 1000, 1, 1000, false);
			music.GetComponent<MusicManager>().m_tracks = new[] { a, b };
			// With no clip set, the next frame lets the manager pick a track from the new list.
			music.clip = null;
			World.Frame();
			for (int i = 0; i < 4; i++)
			{
				AudioClip last = music.clip;
				World.Run(1.1f);
				Assert.NotSame(last, music.clip);
			}
		}
	}
}
