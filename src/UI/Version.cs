namespace UI
{
	/// <summary>
	/// The game's version text (in UI, so it does not hide System.Version in global files).
	/// </summary>
	public static class Version
	{
		public static string GetString()
		{
			System.Version v = typeof(Version).Assembly.GetName().Version;
			return "v" + v.Major + "." + v.Minor + "." + v.Build;
		}
	}
}
