// Stand-in for the Steamworks API's SteamUserStats: achievements and stats kept in memory for the
// process, readable back with GetAchievement / GetStat.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		private static readonly Dictionary<string, bool> s_achievements = new Dictionary<string, bool>();
		private static readonly Dictionary<string, int> s_stats = new Dictionary<string, int>();

		public static bool SetAchievement(string pchName)
		{
			s_achievements[pchName] = true;
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			return s_achievements.TryGetValue(pchName, out pbAchieved);
		}

		public static bool SetStat(string pchName, int nData)
		{
			s_stats[pchName] = nData;
			return true;
		}

		public static bool GetStat(string pchName, out int pData)
		{
			return s_stats.TryGetValue(pchName, out pData);
		}

		public static bool StoreStats()
		{
			return true;
		}
	}
}
