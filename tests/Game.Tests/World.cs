using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// One world per process: boots the player's scenes the way the player does, with the cloud
	/// stand-in and persistent data in a temporary folder, and records what the game logs as errors.
	/// </summary>
	public static class World
	{
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		static readonly StringWriter s_errors = new StringWriter();

		static World()
		{
			Environment.SetEnvironmentVariable("STEAM_CLOUD_DIR", Path.Combine(Root, "cloud"));
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Root, "data"));
			Directory.CreateDirectory(Path.Combine(Root, "cloud"));
			Console.SetError(s_errors);
		}

		/// <summary>What the game logged as errors, exceptions or failed assertions since the boot.</summary>
		public static string Errors => string.Join("\n", Array.FindAll(s_errors.ToString().Split('\n'),
			line => line.StartsWith("Error") || line.StartsWith("Exception") || line.StartsWith("Assertion")));

		/// <summary>Everything the game logged since the boot.</summary>
		public static string Log => s_errors.ToString();

		/// <summary>Boots a fresh world and waits until the main menu has faded in.</summary>
		public static void ToMainMenu()
		{
			Host.Reset();
			s_errors.GetStringBuilder().Clear();
			Player.Boot.Start();
			Run(5);
		}

		/// <summary>From the main menu, the New Game button: a fresh game is running.</summary>
		public static void NewGame()
		{
			ToMainMenu();
			Click("New Game");
			Run(3);
			Assert.NotNull(InGameManager.Instance);
		}

		public static void Run(float seconds) => Player.Boot.Run(seconds);

		public static void Frame() => Host.Step(Player.Boot.Frame);

		public static void Key(KeyCode key)
		{
			Host.PressKey(key);
			Frame();
		}

		public static GameObject Find(string name)
		{
			GameObject go = GameObject.Find(name);
			Assert.True(go != null, "no active object named " + name);
			return go;
		}

		public static void Click(string name)
		{
			Host.Click(Find(name));
			Frame();
		}

		public static void Click(Component component)
		{
			Host.Click(component.gameObject);
			Frame();
		}

		public static void AssertNoErrors() => Assert.True(Errors.Length == 0, Errors);
	}
}
