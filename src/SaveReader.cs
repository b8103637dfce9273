/*
 * Loads a save game from Steam remote storage, mirroring SaveWriter field for field. The whole
 * file is copied into memory first. ReadHeader parses the version, debug flag, timestamp,
 * playthrough GUID and, from version 4, the save type. Read goes on to the scriptable-object ID
 * map and the object table, finding or creating each object before any of them loads.
 * Persistence.Load calls back into the typed Read methods and ReadReference, so every value must
 * be read in exactly the order and type in which it was written.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class SaveReader : IDisposable
{
	private readonly BinaryReader Reader;

	public SaveGameMetadata Metadata;

	public bool DebugMarkers { get; private set; }

	public SaveReader(string filename)
	{
		Metadata = new SaveGameMetadata();
		Metadata.Filename = filename;
		var size = Steamworks.SteamRemoteStorage.GetFileSize(filename);
		var bytes = new byte[size];
		// Size is replaced by the byte count actually read, so the stream covers only bytes that
		// were filled.
		size = Steamworks.SteamRemoteStorage.FileRead(filename, bytes, size);
		var stream = new MemoryStream(bytes, 0, size, false);
		Reader = new BinaryReader(stream);
	}

	public void ReadHeader()
	{
		Metadata.Version = ReadInt32();
		DebugMarkers = ReadBoolean();
		Metadata.LastSaveTime = new DateTime(ReadInt64());
		Metadata.PlaythroughId = ReadGuid();
		if (Metadata.Version >= 4)
			Metadata.Type = (SaveType) ReadByte();
	}

	public void Read()
	{
		ReadHeader();
		// Rejected before any object is created, so an unloadable file leaves the scene untouched.
		if (!Metadata.IsLoadableVersion)
			throw new SaveVersionException(Metadata.Version);
		ReadScriptableObjectMap();
		int count = ReadInt32();
		m_persistentObjectLookup = new Persistence[count];
		for (uint i = 0; i < count; i++)
		{
			var prefab = ReadPrefab();
			var name = ReadString();
			GameObject obj;
			if (prefab)
			{
				obj = SaveLoad.InstantiatePersistent(prefab);
			} else
			{
				// With no prefab, an existing object is reused by name (GameObject.Find sees only
				// active objects); otherwise a bare object with a Persistence component is
				// created.
				obj = GameObject.Find(name);
				if (obj == null)
				{
					obj = new GameObject(name, typeof(Persistence));
				}
			}
			var persistence = obj.GetComponent<Persistence>();
			persistence.UniqueID = i;
			m_persistentObjectLookup[(int) persistence.UniqueID] = persistence;
		}
		// Every object exists before any Load runs, so ReadReference can resolve objects listed
		// later; PostLoad starts only after all objects have loaded.
		foreach (var persistence in m_persistentObjectLookup)
		{
			persistence.Load(this);
		}
		foreach (var persistence in m_persistentObjectLookup)
		{
			persistence.PostLoad();
		}
	}

	private void ReadScriptableObjectMap()
	{
		var count = ReadInt32();
		for (var i = 0; i < count; i++)
		{
			var intId = ReadInt32();
			var guid = ReadGuid();
			// Keys are the instance IDs SaveWriter wrote, which identify an asset only within the
			// saving session; the GUID is what finds it again. A repeated key throws from Add.
			m_scriptableObjectMap.Add(intId, guid);
		}
	}

	public T ReadReference<T>() where T : Component
	{
		uint uniqueId = Reader.ReadUInt32();
		if (uniqueId == SaveLoad.NullReference)
			return null;
		// Stored IDs are 1-based: an ID of 3 selects the third table entry, index 2. The result is
		// null when that object has no T component.
		var persistence = m_persistentObjectLookup[uniqueId - 1];
		return persistence.GetComponent<T>();
	}

	private Persistence[] m_persistentObjectLookup;

	public GameObject ReadPrefab()
	{
		var index = Reader.ReadInt32();
		// Values other than SaveLoad.NullPrefab index SaveLoadObjects.Prefabs.
		return index == SaveLoad.NullPrefab ? null : GlobalManager.Instance.GlobalData.ObjectsList.Prefabs[index];
	}

	private Dictionary<int, Guid> m_scriptableObjectMap = new Dictionary<int, Guid>();

	public Guid ReadScriptableObjectId()
	{
		var intId = ReadInt32();
		// 0 marks a null object; any other ID missing from the map throws KeyNotFoundException.
		if (intId == 0)
		{
			return Guid.Empty;
		}
		return m_scriptableObjectMap[intId];
	}

	public T ReadScriptableObject<T>() where T : PeriodicScriptableObject
	{
		var intId = ReadInt32();
		if (intId == 0)
		{
			return null;
		}
		var id = m_scriptableObjectMap[intId];
		// The GUID is resolved against the SaveLoadObjects registries, so the asset is found even
		// though its instance ID has changed.
		return GlobalManager.Instance.GlobalData.ObjectsList.GetObjectByUniqueID<T>(id);
	}

	/// <summary>
	/// The typed readers below pair one to one with SaveWriter's Write overloads.
	/// </summary>
	public bool ReadBoolean()
	{
		return Reader.ReadBoolean();
	}

	public byte ReadByte()
	{
		return Reader.ReadByte();
	}

	public char ReadChar()
	{
		return Reader.ReadChar();
	}

	public decimal ReadDecimal()
	{
		return Reader.ReadDecimal();
	}

	public double ReadDouble()
	{
		return Reader.ReadDouble();
	}

	public short ReadInt16()
	{
		return Reader.ReadInt16();
	}

	public int ReadInt32()
	{
		return Reader.ReadInt32();
	}

	public long ReadInt64()
	{
		return Reader.ReadInt64();
	}

	public sbyte ReadSByte()
	{
		return Reader.ReadSByte();
	}

	public float ReadSingle()
	{
		return Reader.ReadSingle();
	}

	public string ReadString()
	{
		return Reader.ReadString();
	}

	public ushort ReadUInt16()
	{
		return Reader.ReadUInt16();
	}

	public uint ReadUInt32()
	{
		return Reader.ReadUInt32();
	}

	public ulong ReadUInt64()
	{
		return Reader.ReadUInt64();
	}
	
	public DateTime ReadDateTime()
	{
	    return BinaryReaderUtility.ReadDateTime(Reader);
	}
	
	public TimeSpan ReadTimeSpan()
	{
	    return BinaryReaderUtility.ReadTimeSpan(Reader);
	}

	public Vector2 ReadVector2()
	{
		return BinaryReaderUtility.ReadVector2(Reader);
	}

	public Vector3 ReadVector3()
	{
		return BinaryReaderUtility.ReadVector3(Reader);
	}

	public Quaternion ReadQuaternion()
	{
		return BinaryReaderUtility.ReadQuaternion(Reader);
	}

	public PeriodicInt ReadPeriodicInt()
	{
		return BinaryReaderUtility.ReadPeriodicInt(Reader);
	}

	public Guid ReadGuid()
	{
		return BinaryReaderUtility.ReadGuid(Reader);
	}

	public void Dispose()
	{
		// Disposing the BinaryReader also closes the in-memory stream.
		Reader.Dispose();
	}
}

/// <summary>
/// Thrown by Read when the header version is not loadable; Version holds the value found in the
/// file.
/// </summary>
public class SaveVersionException : Exception
{
	public readonly int Version;

	public SaveVersionException(int version)
	{
		Version = version;
	}

	public override string Message
	{
		get
		{
			return "Cannot load save version " + Version + ".";
		}
	}
}
