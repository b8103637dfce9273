// Stand-in for the Steamworks API's SteamAPI: there is no Steam client here, so Init always succeeds
// and there are no callbacks to run.
namespace Steamworks
{
	public static class SteamAPI
	{
		public static bool Init()
		{
			return true;
		}

		public static void RunCallbacks()
		{
		}
	}
}
