/*
 * Keeps an in-memory list of save-game metadata and drives saving and deleting games stored in
 * Steam remote storage. The static constructor fills the list by reading only the header of each
 * cloud file, logging and skipping any file that fails. Save and DeleteSave then patch the list
 * instead of rescanning it, and each change raises OnAvailableSavesChanged. Saving gathers every
 * Persistence component in the scene named "Game" and hands them to SaveWriter. Objects created at
 * runtime go through InstantiatePersistent so their Persistence records the prefab that the writer
 * looks up.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Scripting;

public static class SaveLoad
{
	public const int MinimumSupportedSaveVersion = 1;
	/// <summary>
	/// Stamped into every header by SaveWriter; SaveReader reads the save-type byte only for
	/// versions 4 and up.
	/// </summary>
	public const int CurrentSaveVersion = 8;

	/// <summary>
	/// Written for a missing reference; object IDs written by SaveWriter start at 1, so 0 never
	/// collides with a real object.
	/// </summary>
	public const uint NullReference = 0u;
	/// <summary>
	/// Written in place of a prefab index when an object has no prefab; SaveReader then finds or
	/// creates the object by name instead.
	/// </summary>
	public const int NullPrefab = -1;
	public const byte NullScriptableObject = 255;

	private static ReadOnlyCollection<SaveGameMetadata> s_availableSavesReadOnly;
	private static List<SaveGameMetadata> s_availableSaves = new List<SaveGameMetadata>();

	public static event Action OnAvailableSavesChanged;

	public static float AutoSaveInterval
	{
		get
		{
			// Falls back to 60 when the key has never been set.
			return PlayerPrefs.GetFloat("AutoSaveInterval", 60);
		}
		set
		{
			PlayerPrefs.SetFloat("AutoSaveInterval", value);
		}
	}

	public const string SaveGameExtension = ".sav";
	public static string SaveGameDirectory
	{
		get
		{
			return Path.Combine(Application.persistentDataPath, "Saved Games");
		}
	}

	public static IList<SaveGameMetadata> AvailableSaves
	{
		get
		{
			if (s_availableSavesReadOnly == null)
			{
				// Force reinit in case object reloads
				s_availableSavesReadOnly = new ReadOnlyCollection<SaveGameMetadata>(s_availableSaves);
			}

			// The wrapper is a live view over s_availableSaves, so callers see later additions and
			// removals without fetching it again.
			return s_availableSavesReadOnly;
		}
	}

	public static Type[] ComponentTypes =
	{
		typeof(PlanetSurface),
		typeof(Planet),
		typeof(Company),
		typeof(Factory),
		typeof(SolarSystem),
		typeof(TradeRoute),
		typeof(Inventory),
		typeof(TradeRouteNode),
		typeof(InGameManager),
		typeof(Spaceship),
		typeof(ConversationManager),
		typeof(Scripting.ScriptController),
	};

	static SaveLoad()
	{
		CacheSaveGameMetadata();
	}

	public static T InstantiatePersistent<T>(T prefab) where T : MonoBehaviour
	{
		T obj = UnityEngine.Object.Instantiate(prefab);
		InitializePersistence(obj.gameObject, prefab.gameObject);
		return obj;
	}

	public static GameObject InstantiatePersistent(GameObject prefab)
	{
		GameObject obj = UnityEngine.Object.Instantiate(prefab);
		InitializePersistence(obj, prefab);
		return obj;
	}

	public static T InstantiatePersistent<T>(T prefab, Transform parent) where T : MonoBehaviour
	{
		// Checked before instantiation, so a bad parent throws before any clone is made.
		if (!parent.GetComponent<Persistence>())
			throw new InvalidOperationException("Persistent objects may only be parented to Persistent objects.");
		T obj = UnityEngine.Object.Instantiate(prefab, parent);
		InitializePersistence(obj.gameObject, prefab.gameObject);
		return obj;
	}

	public static GameObject InstantiatePersistent(GameObject prefab, Transform parent)
	{
		if (!parent.GetComponent<Persistence>())
			throw new InvalidOperationException("Persistent objects may only be parented to Persistent objects.");
		var obj = UnityEngine.Object.Instantiate(prefab, parent);
		InitializePersistence(obj, prefab);
		return obj;
	}

	private static void InitializePersistence(GameObject obj, GameObject prefab)
	{
		var persistence = obj.GetComponent<Persistence>();
		if (persistence == null)
		{
			throw new InvalidOperationException("Object instantiated with InstantiatePersistent did not have Persistence component.");
		}
		// Recording the source prefab lets SaveWriter store its index in the prefab registry so
		// SaveReader can instantiate it again on load.
		persistence.Prefab = prefab;
	}

	public static void CacheSaveGameMetadata()
	{
		// Rebuilt from scratch; a file whose header fails to read is logged and left out rather
		// than aborting the scan.
		s_availableSaves.Clear();
		foreach (var file in SteamUtilities.GetCloudFileNames())
		{
			try
			{
				using (var reader = new SaveReader(file))
				{
					reader.ReadHeader();
					s_availableSaves.Add(reader.Metadata);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Error while loading save file '" + file + "':");
				Debug.LogException(e);
			}
		}

		if(OnAvailableSavesChanged != null)
	    {
			OnAvailableSavesChanged();
	    }
	}

	public static bool HasSaveGame()
	{
		return s_availableSaves.Count > 0;
	}

	public static string GetContinueGame()
	{
		// Only saves newer than tick 0 count, and ties keep the first one seen. Example: a
		// loadable save at 10:00 and an unloadable one at 11:00 give an empty string, because only
		// the newest save is considered.
		DateTime latest = new DateTime(0);
		string filename = "";
		var canLoad = false;
		foreach (var saveGame in s_availableSaves)
		{
			if (saveGame.LastSaveTime > latest)
			{
				latest        = saveGame.LastSaveTime;
				canLoad       = saveGame.IsLoadableVersion;
				filename      = saveGame.Filename;
			}
		}
		// Also reached when there are no saves at all, since canLoad stays false.
		if (!canLoad)
		{
			return "";
		} else
		{
			return filename;
		}
	}

	public static void Save(string filename, SaveType type)
	{
		SaveGameMetadata metadata;
		using (var writer = new SaveWriter(filename, type))
		{
			// Only the scene named "Game" is scanned; persistent objects in other scenes are not
			// saved.
			IList<Persistence> persistentObjects = CollectPersistentObjects(SceneManager.GetSceneByName("Game"));
			writer.Write(persistentObjects);
			metadata = writer.Metadata;
		}
		InGameManager.Instance.LastSaveTime = GlobalManager.NotUpscaledTime;
		// Matches file names ignoring case, so overwriting a save replaces its entry instead of
		// adding a duplicate.
		for (int i = 0; i < s_availableSaves.Count; i++)
		{
			if (string.Equals(s_availableSaves[i].Filename, filename, StringComparison.OrdinalIgnoreCase))
			{
				s_availableSaves[i] = metadata;
				if (OnAvailableSavesChanged != null)
				{
					OnAvailableSavesChanged();
				}
				return;
			}
		}
		s_availableSaves.Add(metadata);
		if (OnAvailableSavesChanged != null)
		{
			OnAvailableSavesChanged();
		}
	}

	public static void DeleteSave(string filename)
	{
		// Walks backwards so RemoveAt does not shift entries still to be checked; every
		// case-insensitive match is removed.
		for (int i = s_availableSaves.Count - 1; i >= 0; i--)
		{
			if (string.Equals(s_availableSaves[i].Filename, filename, StringComparison.OrdinalIgnoreCase))
			{
				s_availableSaves.RemoveAt(i);
			}
		}

		// The cloud file is deleted even when no cached entry matched.
		Steamworks.SteamRemoteStorage.FileDelete(filename);
		if (OnAvailableSavesChanged != null)
		{
			OnAvailableSavesChanged();
		}
	}

	/// <summary>
	/// List order decides the IDs SaveWriter assigns: roots are taken one by one, depth first, with
	/// each parent before its children.
	/// </summary>
	private static IList<Persistence> CollectPersistentObjects(Scene scene)
	{
		var persistentObjects = new List<Persistence>();
		var rootGameObjects = scene.GetRootGameObjects();
		foreach (var rootGameObject in rootGameObjects)
		{
			var persistence = rootGameObject.GetComponent<Persistence>();
			if (persistence)
				persistentObjects.Add(persistence);
			CollectPersistentChildren(rootGameObject.transform, persistentObjects);
		}
		return persistentObjects;
	}

	private static void CollectPersistentChildren(Transform parent, IList<Persistence> buffer)
	{
		foreach (Transform child in parent)
		{
			var persistence = child.GetComponent<Persistence>();
			if (persistence)
				buffer.Add(persistence);
			CollectPersistentChildren(child, buffer);
		}
	}
}
