/*
 * Drives saving, listing, loading, continuing, deleting and autosaving through the menus, and
 * checks Steam stats and cloud copies, round trips and unreadable files. Each test first reaches
 * the main menu or a new game, then empties the save folder with ClearCloud so the menus start
 * from a known list. WriteHeader fakes saves that carry only a header, which is enough for listing
 * and version checks without a real game. Snapshot turns the visible game state into text; it is
 * taken before a save and compared after a load. Loads wait through AwaitLoad, which stops game
 * time and leaves Time.timeScale at 0 when it returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Steamworks;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SaveTests
	{
		/// <summary>
		/// The folder the save tests read and empty directly; saving through the menu or
		/// SaveLoad.Save puts files here, as the CloudFiles checks show.
		/// </summary>
		static readonly string Cloud = Path.Combine(World.Root, "cloud");

		// An empty cloud, listed again as a fresh start would list it.
		static void ClearCloud()
		{
			foreach (string file in Directory.GetFiles(Cloud)) File.Delete(file);
			// Rebuilds SaveLoad's cached list after the deletes, so the menus and AvailableSaves
			// match the emptied folder.
			SaveLoad.CacheSaveGameMetadata();
		}

		static string[] CloudFiles() => Directory.GetFiles(Cloud).Select(Path.GetFileName).ToArray();

		// A save's header as SaveWriter writes it, then `body` bytes of filler.
		static void WriteHeader(string name, int version, DateTime time, SaveType type, int body = 0)
		{
			// The header is a 4-byte int version, a 1-byte bool, 8 bytes of ticks, 16 GUID bytes
			// and 1 type byte, 30 bytes in all; body = 3 then adds three zero bytes after it.
			using (var w = new BinaryWriter(File.Create(Path.Combine(Cloud, name))))
			{
				w.Write(version);
				w.Write(false);
				w.Write(time.Ticks);
				// A new random GUID on each call, so two faked saves never share one.
				w.Write(Guid.NewGuid().ToByteArray());
				w.Write((byte)type);
				w.Write(new byte[body]);
			}
		}

		/// <summary>
		/// Rows come back in hierarchy order, which is the on-screen order the listing tests
		/// compare against.
		/// </summary>
		static SaveGameDisplay[] Rows() => LoadMenu.Instance.GetComponentsInChildren<SaveGameDisplay>();

		/// <summary>
		/// Finds the first T under the row and reads the Text on that same object; it throws if the
		/// row has no T.
		/// </summary>
		static string Label<T>(Component row) where T : Component => row.GetComponentInChildren<T>().GetComponent<Text>().text;

		static string Message => World.Find("Message").GetComponent<Text>().text;

		/// <summary>
		/// Checks that the confirm box is open before clicking, so a missing dialog fails here and
		/// not on a stray button.
		/// </summary>
		static void Answer(bool yes)
		{
			Assert.True(ConfirmBoxWindow.Instance.IsVisible);
			World.Click(yes ? "Yes" : "No");
		}

		static void Load(SaveGameDisplay row)
		{
			World.Click(row.GetComponentInChildren<SaveGameLoadButton>());
			// The confirmation is answered only when it is shown, so the same helper works whether
			// or not the load asks first.
			if (ConfirmBoxWindow.Instance.IsVisible) Answer(true);
			AwaitLoad();
		}

		// Stopped clocks keep the loaded game as it was read.
		static void AwaitLoad()
		{
			Time.timeScale = 0;
			// Waits up to 300 frames for loading to begin, then up to 300 more for it to end; the
			// caps keep a stuck load from hanging the test, and the assert below catches one.
			for (int i = 0; i < 300 && !GlobalManager.IsLoading; i++) World.Frame();
			for (int i = 0; i < 300 && GlobalManager.IsLoading; i++) World.Frame();
			World.Run(1);
			Assert.False(GlobalManager.IsLoading);
		}

		/// <summary>
		/// Uses reflection to empty SteamUserStats' private static achievement and stat
		/// dictionaries, so unlocks and counts from earlier tests don't carry over; it is internal
		/// so other test classes can call it too.
		/// </summary>
		internal static void ClearSteamStats()
		{
			foreach (string field in new[] { "s_achievements", "s_stats" })
				((IDictionary)typeof(SteamUserStats).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		}

		/// <summary>
		/// Gives -1 when GetStat fails, so a missing stat is not mistaken for 0.
		/// </summary>
		static int Stat(string name) => SteamUserStats.GetStat(name, out int value) ? value : -1;

		/// <summary>
		/// Each stack is the item name, "x", then the quantity: a stack of 2 "Ore" gives "Orex2".
		/// </summary>
		static string Items(Inventory inventory) => string.Join(",", inventory.Items.Select(i => i.Item.name + "x" + i.Quantity));

		static string Names<T>(IEnumerable<T> items) where T : UnityEngine.Object => string.Join(",", items.Select(i => i.name));

		// Everything a save keeps that a person could see.
		static string Snapshot()
		{
			var s = new StringBuilder();
			Company company = InGameManager.Instance.PlayerCompany;
			s.AppendLine($"money {company.Money} income {company.GrossIncome} tech {company.GetTechResource(0)} time {InGameManager.Instance.GameTimeElapsed}");
			// Planets are sorted by DisplayName, so their order in the text doesn't depend on the
			// order of Planet.Instances before and after a load.
			foreach (Planet p in Planet.Instances.OrderBy(p => p.DisplayName))
			{
				s.AppendLine($"{p.DisplayName} L{p.Level} {p.Biome.name} {p.transform.position} wants {Names(p.Demands)} has {Items(p.Inventory)}");
				foreach (Factory f in p.GetComponentsInChildren<Factory>())
					s.AppendLine($" factory {f.Produces.name} {f.CurrentProgress} on {f.Position}");
			}
			foreach (TradeRoute route in UnityEngine.Object.FindObjectsOfType<TradeRoute>())
				foreach (TradeRouteNode n in route.Nodes)
					s.AppendLine($"stop {n.Planet.DisplayName} out {Names(n.Exports)} in {Names(n.Imports)}");
			// A ship is recorded by type, position, the number of stops on its route and its
			// cargo.
			foreach (Spaceship ship in UnityEngine.Object.FindObjectsOfType<Spaceship>())
				s.AppendLine($"ship {ship.Type.name} {ship.transform.position} {ship.CurrentRoute.Nodes.Count} carries {Items(ship.GetComponent<Inventory>())}");
			foreach (Conversation c in ConversationManager.Instance.ActiveConversations)
				s.AppendLine($"talk {c.Data.name} at {c.CurrentNode.name}");
			return s.ToString();
		}

		// A route between two planets with a ship on it, carrying two of the first stop's exports.
		static Inventory ShipWithCargo()
		{
			Company company = InGameManager.Instance.PlayerCompany;
			// Needs at least two planets, and the first one must produce something.
			Planet from = Planet.Instances[0], to = Planet.Instances[1];
			ResourceData good = from.ProducedResources.First();
			TradeRoute route = TradeRoute.Create(company);
			route.AddNodeToEnd(from).AddToPolicy(GoodsPolicy.Export, good);
			// The second stop imports any resource other than the exported good; First throws if
			// no other resource exists.
			route.AddNodeToEnd(to).AddToPolicy(GoodsPolicy.Import, GlobalManager.Instance.GlobalData.AllResources.Elements.First(r => r != good));
			// As AddShipButton buys one.
			Assert.True(company.Pay(Player.Assets.Shuttle.Cost));
			// Created through SaveLoad.InstantiatePersistent; the round trip test then finds this
			// ship and its cargo in the loaded snapshot.
			Spaceship ship = SaveLoad.InstantiatePersistent(GlobalManager.Instance.GlobalData.SpaceshipPrefab);
			ship.Type = Player.Assets.Shuttle;
			ship.InitializeNew();
			ship.Owner = company;
			ship.SetRoute(route);
			ship.SpawnAtNode(route.Nodes[0]);
			Inventory cargo = ship.GetComponent<Inventory>();
			// Two units go straight into the hold; RoundTrip later asserts that the hold is still
			// not empty after two run steps.
			cargo.Add(good, 2);
			return cargo;
		}

		[Fact]
		public void SaveButton_WritesNewSave_AndOverwritesAfterAsking()
		{
			World.NewGame();
			ClearCloud();
			World.Key(KeyCode.Escape);
			World.Click("Save");
			Assert.False(PauseMenu.Instance.IsVisible);
			Assert.Equal(LoadMenuMode.Save, LoadMenu.Instance.Mode);
			SaveGameDisplay row = Assert.Single(Rows());
			Assert.Equal("[New Save]", Label<SaveGameMetadataSaveTimeLabel>(row));
			World.Click(row.GetComponentInChildren<SaveGameSaveButton>());
			string file = Assert.Single(CloudFiles());
			// The file name is the playthrough id in "N" format, which is 32 hex digits with no
			// hyphens, then a space, and it ends in ".sav".
			Assert.StartsWith(InGameManager.Instance.PlaythroughId.ToString("N") + " ", file);
			Assert.EndsWith(".sav", file);
			Assert.False(LoadMenu.Instance.IsVisible);
			Assert.Equal("The game was saved.", Message);
			// No "No" button exists here, so the saved notice offers only Yes, which Answer(true)
			// then clicks to close it.
			Assert.Null(GameObject.Find("No"));
			Answer(true);
			DateTime first = Assert.Single(SaveLoad.AvailableSaves).LastSaveTime;

			World.Key(KeyCode.Escape);
			World.Click("Save");
			// On the second visit, the existing file comes first and the "[New Save]" row last,
			// whose SelectedObject is null.
			Assert.Equal(new[] { file, null }, Rows().Select(r => r.SelectedObject?.Filename));
			World.Click(Rows()[0].GetComponentInChildren<SaveGameSaveButton>());
			Assert.StartsWith("Overwrite the save from", Message);
			Answer(false);
			// Saying No to the overwrite must leave the stored save time unchanged.
			Assert.Equal(first, Assert.Single(SaveLoad.AvailableSaves).LastSaveTime);
			World.Click(Rows()[0].GetComponentInChildren<SaveGameSaveButton>());
			Answer(true);
			Assert.Equal("The game was saved.", Message);
			Assert.Single(CloudFiles());
			// Saying Yes rewrites the same file in place: still one file, with a later save time.
			Assert.True(Assert.Single(SaveLoad.AvailableSaves).LastSaveTime > first);
			World.AssertNoErrors();
		}

		[Fact]
		public void SaveList_NewestFirst_Labelled_OtherVersionsShownButNotLoadable()
		{
			World.ToMainMenu();
			ClearCloud();
			DateTime now = DateTime.Now;
			WriteHeader("old.sav", SaveLoad.CurrentSaveVersion, now.AddHours(-2), SaveType.Manual);
			WriteHeader("future.sav", SaveLoad.CurrentSaveVersion + 1, now, SaveType.Manual);
			WriteHeader("auto.sav", SaveLoad.CurrentSaveVersion, now.AddHours(-1), SaveType.Autosave);
			SaveLoad.CacheSaveGameMetadata();
			World.Click("Load");
			SaveGameDisplay[] rows = Rows();
			// Rows are newest first by header time: future.sav at now, then auto.sav at minus one
			// hour, then old.sav at minus two hours; a higher version does not move a save out of
			// that order.
			Assert.Equal(new[] { "future.sav", "auto.sav", "old.sav" }, rows.Select(r => r.SelectedObject.Filename));
			// Manual saves show an empty type label and autosaves show "Autosave".
			Assert.Equal(new[] { "", "Autosave", "" }, rows.Select(Label<SaveGameMetadataSaveTypeLabel>));
			Assert.Contains(now.AddHours(-1).ToLongTimeString(), Label<SaveGameMetadataSaveTimeLabel>(rows[1]));
			Assert.All(rows, r => Assert.NotEqual(Color.white, r.GetComponentInChildren<SaveMetadataColorDisplay>().GetComponent<Image>().color));
			// Only the future-version row has its load button disabled; the two current-version
			// rows can be loaded.
			Assert.Equal(new[] { false, true, true }, rows.Select(r => r.GetComponentInChildren<SaveGameLoadButton>().GetComponent<Button>().interactable));
			// In load mode no row offers a save button.
			Assert.Empty(LoadMenu.Instance.GetComponentsInChildren<SaveGameSaveButton>());
		}

		[Fact]
		public void LoadButton_AsksInGame_ThenRestoresTheSave()
		{
			World.NewGame();
			ClearCloud();
			Company company = InGameManager.Instance.PlayerCompany;
			// Money and tech resource 0 are changed before the save and money again after it, so
			// the load has to undo the later payment of 200.
			company.Pay(123);
			company.AddTechResource(0, 9);
			Guid id = InGameManager.Instance.PlaythroughId;
			string saved = Snapshot();
			SaveLoad.Save("slot.sav", SaveType.Manual);
			company.Pay(200);
			LoadMenu.Instance.Show(LoadMenuMode.Load);
			World.Click(Rows()[0].GetComponentInChildren<SaveGameLoadButton>());
			Assert.StartsWith("Load a game?", Message);
			// Saying No and then running a step must keep the same Company object, so nothing was
			// loaded.
			Answer(false);
			World.Run(1);
			Assert.Same(company, InGameManager.Instance.PlayerCompany);
			Load(Rows()[0]);
			// A real load swaps in a new Company object but keeps the playthrough id from the
			// save.
			Assert.NotSame(company, InGameManager.Instance.PlayerCompany);
			Assert.Equal(id, InGameManager.Instance.PlaythroughId);
			Assert.Equal(saved, Snapshot());
			// The Research HUD text shows the 9 tech resource points added before the save.
			Assert.Equal("9", World.Find("Research").GetComponent<Text>().text);
			Assert.False(LoadMenu.Instance.IsVisible);
			Assert.Equal(0, World.Find("Fader").GetComponent<Image>().color.a);
			World.AssertNoErrors();
		}

		[Fact]
		public void ContinueButton_LoadsNewestSave_OnlyWhenLoadable()
		{
			World.NewGame();
			ClearCloud();
			SaveLoad.Save("older.sav", SaveType.Manual);
			InGameManager.Instance.PlayerCompany.Pay(300);
			string saved = Snapshot();
			// newer.sav is written last and holds the state after paying 300, so Continue has to
			// pick it over older.sav.
			SaveLoad.Save("newer.sav", SaveType.Autosave);
			World.ToMainMenu();
			Button button = World.Find("Continue").GetComponent<Button>();
			Assert.True(button.interactable);
			World.Click(button);
			AwaitLoad();
			Assert.Equal(saved, Snapshot());

			World.ToMainMenu();
			// A future-version file one minute newer than the real saves becomes the newest entry,
			// and Continue is disabled even though older.sav and newer.sav are still loadable.
			WriteHeader("future.sav", SaveLoad.CurrentSaveVersion + 1, DateTime.Now.AddMinutes(1), SaveType.Manual);
			SaveLoad.CacheSaveGameMetadata();
			Assert.False(World.Find("Continue").GetComponent<Button>().interactable);
			// With no saves at all, Continue stays disabled too.
			ClearCloud();
			Assert.False(World.Find("Continue").GetComponent<Button>().interactable);
		}

		[Fact]
		public void DeleteButton_AsksFirst_CancelKeepsTheSave()
		{
			World.ToMainMenu();
			ClearCloud();
			WriteHeader("a.sav", SaveLoad.CurrentSaveVersion, DateTime.Now, SaveType.Manual);
			SaveLoad.CacheSaveGameMetadata();
			World.Click("Load");
			World.Click(Assert.Single(Rows()).GetComponentInChildren<SaveGameDeleteButton>());
			Assert.StartsWith("Really delete the save", Message);
			Answer(false);
			// Cancelling keeps the file on disk.
			Assert.Single(CloudFiles());
			World.Click(Assert.Single(Rows()).GetComponentInChildren<SaveGameDeleteButton>());
			Answer(true);
			Assert.Empty(CloudFiles());
			Assert.Empty(Rows());
			// Confirming removes the file, its row and its cached metadata entry.
			Assert.Empty(SaveLoad.AvailableSaves);
		}

		[Fact]
		public void Autosave_WrittenEveryIntervalAndListed()
		{
			World.NewGame();
			ClearCloud();
			// Five units short of AutoSaveInterval nothing is written yet; six more takes the
			// total one past the interval, which writes exactly one autosave.
			World.Run(SaveLoad.AutoSaveInterval - 5);
			Assert.Empty(CloudFiles());
			World.Run(6);
			string file = Assert.Single(CloudFiles());
			// Autosaves use the playthrough id followed by " Autosave.sav", so later autosaves of
			// the same playthrough get the same name.
			Assert.Equal(InGameManager.Instance.PlaythroughId.ToString("N") + " Autosave.sav", file);
			Assert.Equal(SaveType.Autosave, Assert.Single(SaveLoad.AvailableSaves).Type);
			World.Key(KeyCode.Escape);
			World.Click("Save");
			Assert.Equal("Autosave", Label<SaveGameMetadataSaveTypeLabel>(Rows()[0]));
		}

		[Fact]
		public void Steam_GetsAchievementsStatsAndCloudFiles()
		{
			// Stats are cleared before NewGame, so the BOOT_GAME unlock checked below must come
			// from starting the game.
			ClearSteamStats();
			World.NewGame();
			ClearCloud();
			Assert.True(SteamUserStats.GetAchievement("BOOT_GAME", out bool unlocked) && unlocked);
			Company company = InGameManager.Instance.PlayerCompany;
			Planet planet = Planet.Instances.First(p => p.Demands.Any(d => d.TechValueLevel == 0));
			ResourceData good = planet.Demands.First(d => d.TechValueLevel == 0);
			// Adding 6 of a demanded tech-level-0 good to the planet's inventory counts as
			// deliveries: TOTAL_MONEY becomes 6 × good.Value and TOTAL_DELIVERIES becomes 6.
			planet.Inventory.Add(good, 6);
			Assert.Equal(6 * good.Value, Stat("TOTAL_MONEY"));
			Assert.Equal(6, Stat("TOTAL_DELIVERIES"));
			company.ResearchTechnology(GlobalManager.Instance.GlobalData.NewSystemsTech);
			Assert.Equal(1, Stat("TECH_RESEARCHED"));
			company.MarkSystemReached(planet.Parent);
			Assert.Equal(1, Stat("SYSTEMS_REACHED"));
			SaveLoad.Save("cloud.sav", SaveType.Manual);
			Assert.True(SteamRemoteStorage.FileExists("cloud.sav"));
			// The save is copied to Steam remote storage under the same name, with the same byte
			// size as the local file.
			Assert.Equal(new FileInfo(Path.Combine(Cloud, "cloud.sav")).Length, SteamRemoteStorage.GetFileSize("cloud.sav"));
		}

		[Fact]
		public void RoundTrip_KeepsEverySavedComponent()
		{
			World.NewGame();
			ClearCloud();
			// Upgrading the second planet gives it a level the snapshot must bring back.
			Planet.Instances[1].Upgrade();
			Inventory cargo = ShipWithCargo();
			World.Run(2);
			Assert.NotEmpty(cargo.Items);
			// The tutorial conversation is running when the save is made, so it is part of the
			// compared state.
			Assert.Single(ConversationManager.Instance.ActiveConversations);
			string saved = Snapshot();
			SaveLoad.Save("round.sav", SaveType.Manual);
			World.ToMainMenu();
			World.Click("Load");
			Load(Assert.Single(Rows()));
			Assert.Equal(saved, Snapshot());
			World.AssertNoErrors();
			// The tutorial trigger fired before the save and does not fire again.
			Time.timeScale = 1;
			// AwaitLoad left time stopped, so it is restarted before running three more units to
			// show that the trigger stays fired.
			World.Run(3);
			Assert.Single(ConversationManager.Instance.ActiveConversations);

			// An asset whose id bytes were never written gets the empty id.
			ResourceData unsaved = null;
			// The asset is created inside Host.BuildAssets and captured through the assignment in
			// the lambda, with its id bytes field set to an empty array.
			Host.BuildAssets(() => Host.SetField(unsaved = ScriptableObject.CreateInstance<ResourceData>(), "m_uniqueIdBytes", new byte[0]));
			Assert.Equal(Guid.Empty, unsaved.UniqueID);
		}

		[Fact]
		public void UnreadableOrOtherVersionFile_LeavesEmptyGameAndLogs()
		{
			World.ToMainMenu();
			ClearCloud();
			// A valid current-version header followed by three filler bytes, so the file is listed
			// and loadable but its body can't be read.
			WriteHeader("broken.sav", SaveLoad.CurrentSaveVersion, DateTime.Now, SaveType.Manual, 3);
			SaveLoad.CacheSaveGameMetadata();
			World.Click("Load");
			Load(Assert.Single(Rows()));
			Assert.True(SceneManager.GetSceneByName("Game").isLoaded);
			Assert.Empty(SolarSystem.Instances);
			// The Game scene still loads, but with no solar systems, and an exception shows up in
			// the errors.
			Assert.Contains("Exception", World.Errors);

			World.ToMainMenu();
			WriteHeader("future.sav", SaveLoad.CurrentSaveVersion + 1, DateTime.Now, SaveType.Manual);
			// Calls LoadGame directly because the menu disables loading for this version; the load
			// logs the refusal and builds no solar systems.
			GlobalManager.Instance.LoadGame("future.sav");
			World.Run(3);
			Assert.Empty(SolarSystem.Instances);
			Assert.Contains("Cannot load save version " + (SaveLoad.CurrentSaveVersion + 1), World.Log);
		}
	}
}
