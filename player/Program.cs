using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// Boots the game as the Unity player would: assets (built once per process), scenes, first scene.
	/// </summary>
	public static class Boot
	{
		public const float Frame = 1f / 30;

		public static void Start()
		{
			Assets.Build();
			Host.SetLayerName(Assets.BlockingLayer, "Blocking");
			Scenes.Register();
			Host.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f));
			Host.Start(Scenes.Boot);
		}

		/// <summary>Steps whole frames of game time; stops early when the game asked to quit.</summary>
		public static void Run(float seconds)
		{
			for (int i = Mathf.RoundToInt(seconds / Frame); i > 0 && !Host.QuitRequested; i--)
			{
				Host.Step(Frame);
			}
		}
	}

	public static class Program
	{
		public static void Main()
		{
			Boot.Start();
			Loop();
			// Shutting down, as the player does: OnApplicationQuit (settings are saved), then teardown.
			Host.Reset();
		}

		static void Loop()
		{
			string line;
			while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				int space = line.IndexOf(' ');
				string command = space < 0 ? line : line.Substring(0, space);
				string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
				switch (command)
				{
					case "":
						break;
					case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
						Boot.Run(seconds);
						break;
					case "key" when Enum.TryParse(argument, true, out KeyCode key):
						// Held for one frame, let go in the next, so that the same key typed again is a new press.
						Host.PressKey(key);
						Boot.Run(2 * Boot.Frame);
						break;
					case "click":
						GameObject target = GameObject.Find(argument);
						if (target == null)
						{
							Console.WriteLine("No active object named '" + argument + "'.");
							break;
						}
						Host.Click(target);
						Boot.Run(Boot.Frame);
						break;
					case "screen":
						foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
						{
							if (text.enabled && !string.IsNullOrEmpty(text.text)) Console.WriteLine(text.text);
						}
						break;
					case "quit":
						return;
					default:
						Console.WriteLine("Commands: wait SECONDS, key KEYCODE, click NAME, screen, quit.");
						break;
				}
			}
		}
	}
}
