using System.Collections.Generic;
using Steamworks;

/// <summary>
/// The game's calls into Steam: achievements, stats and the cloud file list. Usable before
/// Initialize (SaveLoad lists the cloud files from its static constructor).
/// </summary>
public static class SteamUtilities
{
	public static bool IsInitialized { get; private set; }

	public static void Initialize()
	{
		if (!IsInitialized)
		{
			IsInitialized = SteamAPI.Init();
		}
	}

	public static void Update()
	{
		if (IsInitialized)
		{
			SteamAPI.RunCallbacks();
		}
	}

	public static void UnlockAchievement(string id)
	{
		SteamUserStats.SetAchievement(id);
		SteamUserStats.StoreStats();
	}

	public static void SetStat(string id, int value)
	{
		SteamUserStats.SetStat(id, value);
		SteamUserStats.StoreStats();
	}

	public static IEnumerable<string> GetCloudFileNames()
	{
		int count = SteamRemoteStorage.GetFileCount();
		var names = new List<string>(count);
		for (int i = 0; i < count; i++)
		{
			int size;
			names.Add(SteamRemoteStorage.GetFileNameAndSize(i, out size));
		}
		return names;
	}
}
