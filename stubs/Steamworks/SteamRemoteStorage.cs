// Stand-in for the Steamworks API's SteamRemoteStorage (Steam Cloud files): the files of one local
// folder, $STEAM_CLOUD_DIR if set, else ~/.local/share/steam-cloud (created on demand).
using System;
using System.IO;
using System.Linq;

namespace Steamworks
{
	public static class SteamRemoteStorage
	{
		private static string Folder
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("STEAM_CLOUD_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "steam-cloud");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		private static string PathOf(string name)
		{
			return Path.Combine(Folder, name);
		}

		private static string[] Names()
		{
			return Directory.GetFiles(Folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}

		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			try
			{
				using (var f = File.Create(PathOf(pchFile)))
					f.Write(pvData, 0, cubData);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}

		public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
		{
			if (!FileExists(pchFile))
				return 0;
			using (var f = File.OpenRead(PathOf(pchFile)))
			{
				int total = 0, n;
				while (total < cubDataToRead && (n = f.Read(pvData, total, cubDataToRead - total)) > 0)
					total += n;
				return total;
			}
		}

		public static int GetFileSize(string pchFile)
		{
			return FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0;
		}

		public static bool FileExists(string pchFile)
		{
			return File.Exists(PathOf(pchFile));
		}

		public static bool FileDelete(string pchFile)
		{
			if (!FileExists(pchFile))
				return false;
			File.Delete(PathOf(pchFile));
			return true;
		}

		public static int GetFileCount()
		{
			return Names().Length;
		}

		public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
		{
			var names = Names();
			if (iFile < 0 || iFile >= names.Length)
			{
				pnFileSizeInBytes = 0;
				return "";
			}
			pnFileSizeInBytes = GetFileSize(names[iFile]);
			return names[iFile];
		}
	}
}
