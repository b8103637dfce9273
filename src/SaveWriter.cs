/*
 * Serializes every Persistence object to a Steam remote storage file in two passes. The first pass
 * writes to Stream.Null only so that each object's Save registers the scriptable objects it
 * references. The second pass writes the real file with that map already filled, because the map
 * sits in the header before any object data. As a result each Persistence.Save runs twice and must
 * produce the same sequence of writes both times. Metadata is refreshed in each pass and ends up
 * describing the real write.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class SaveWriter : IDisposable
{
	public SaveGameMetadata Metadata;
	private BinaryWriter m_writer;
	private readonly BinaryWriter m_realWriter;
	public readonly bool DebugMarkers;
	private bool m_isPreview;

	/// <summary>
	/// Instance ID to GUID map, filled only during the preview pass and written out by the real
	/// pass.
	/// </summary>
	private Dictionary<int, Guid> m_scriptableObjectMap = new Dictionary<int, Guid>();

	public SaveWriter(string filename, SaveType type)
	{
		var stream = new SteamRemoteStorageStream(filename);
		m_realWriter = new BinaryWriter(stream);
		Metadata = new SaveGameMetadata();
		Metadata.Filename = filename;
		Metadata.Type = type;
	}

	public void Write(IList<Persistence> persistentObjects)
	{
		// Do preview
		using (var previewWriter = new BinaryWriter(Stream.Null))
		{
			m_writer = previewWriter;
			m_isPreview = true;
			WriteHelper(persistentObjects);
		}
		// m_writer points at the real writer from here on, including in Dispose.
		m_writer = m_realWriter;
		m_isPreview = false;
		WriteHelper(persistentObjects);
	}

	private void WriteHelper(IList<Persistence> persistentObjects)
	{
		Metadata.Version = SaveLoad.CurrentSaveVersion;
		Metadata.LastSaveTime = DateTime.Now;
		Metadata.PlaythroughId = InGameManager.Instance.PlaythroughId;
		// Layout must stay in step with SaveReader.ReadHeader: version, debug flag, time ticks,
		// playthrough GUID, then save type.
		m_writer.Write(SaveLoad.CurrentSaveVersion);
		m_writer.Write(DebugMarkers);
		m_writer.Write(Metadata.LastSaveTime.Ticks);
		m_writer.Write(Metadata.PlaythroughId.ToByteArray());
		m_writer.Write((byte)Metadata.Type);
		WriteScriptableObjectMap();
		m_writer.Write(persistentObjects.Count);
		// IDs start at 1 because 0 is SaveLoad.NullReference; three objects get 1, 2 and 3, and
		// the reader subtracts one to index its table.
		uint uniqueId = 0;
		foreach (var persistence in persistentObjects)
		{
			persistence.UniqueID = ++uniqueId;
			WritePrefab(persistence.Prefab);
			m_writer.Write(persistence.gameObject.name);
		}
		// All IDs are assigned before any Save runs, so WriteReference can name objects that
		// appear later in the list.
		foreach (var persistence in persistentObjects)
		{
			persistence.Save(this);
		}
	}

	private void WriteScriptableObjectMap()
	{
		Write(m_scriptableObjectMap.Count);
		foreach (var kvp in m_scriptableObjectMap)
		{
			Write(kvp.Key);
			Write(kvp.Value);
		}
	}

	public void WriteReference(Component component)
	{
		// Unity's null check also treats a destroyed component as null.
		if (component == null)
		{
			m_writer.Write(SaveLoad.NullReference);
			return;
		}
		var persistence = component.GetComponent<Persistence>();
		if (!persistence)
			throw new ArgumentException("Cannot save a reference to an object without Persistence ('" + component.name + "').");
		m_writer.Write(persistence.UniqueID);
	}

	public void WritePrefab(GameObject prefab)
	{
		if (prefab == null)
		{
			m_writer.Write(SaveLoad.NullPrefab);
			return;
		}
		int index = Array.IndexOf(GlobalManager.Instance.GlobalData.ObjectsList.Prefabs, prefab);
		// The stored value is the array index, so it stays valid only while the registry order is
		// unchanged.
		if (index < 0)
			throw new Exception("Prefab '" + prefab.name + "' was not registered in the persistence list.");
		m_writer.Write(index);
	}

	public void WriteScriptableObject<T>(T obj) where T : PeriodicScriptableObject
	{
		// The first GUID seen for an instance ID is kept; later writes of the same object reuse
		// the entry.
		if (m_isPreview == true && obj != null)
		{
			if (!m_scriptableObjectMap.ContainsKey(obj.GetInstanceID()))
			{
				m_scriptableObjectMap.Add(obj.GetInstanceID(), obj.UniqueID);
			}
		}
		// We can always write the reference even when doing preview in case the map is somehow not synced up
		if (obj == null)
		{
			m_writer.Write(0);
			return;
		}
		m_writer.Write(obj.GetInstanceID());
	}

	public void Write(ulong value)
	{
		m_writer.Write(value);
	}

	public void Write(uint value)
	{
		m_writer.Write(value);
	}

	public void Write(ushort value)
	{
		m_writer.Write(value);
	}

	public void Write(string value)
	{
		m_writer.Write(value);
	}

	public void Write(float value)
	{
		m_writer.Write(value);
	}

	public void Write(sbyte value)
	{
		m_writer.Write(value);
	}

	public void Write(long value)
	{
		m_writer.Write(value);
	}

	public void Write(int value)
	{
		m_writer.Write(value);
	}

	public void Write(short value)
	{
		m_writer.Write(value);
	}

	public void Write(decimal value)
	{
		m_writer.Write(value);
	}

	public void Write(byte value)
	{
		m_writer.Write(value);
	}

	public void Write(bool value)
	{
		m_writer.Write(value);
	}

	public void Write(double value)
	{
		m_writer.Write(value);
	}

	public void Write(char ch)
	{
		m_writer.Write(ch);
	}

	public void Write(DateTime value)
	{
	    BinaryWriterUtility.Write(m_writer, value);
	}
	
	public void Write(TimeSpan value)
	{
	    BinaryWriterUtility.Write(m_writer, value);
	}
	
	public void Write(Vector2 value)
	{
		BinaryWriterUtility.Write(m_writer, value);
	}

	public void Write(Vector3 value)
	{
		BinaryWriterUtility.Write(m_writer, value);
	}

	public void Write(Quaternion value)
	{
		BinaryWriterUtility.Write(m_writer, value);
	}

	public void Write(PeriodicInt value)
	{
		BinaryWriterUtility.Write(m_writer, value);
	}

	public void Write(Guid value)
	{
		BinaryWriterUtility.Write(m_writer, value);
	}

	public void Dispose()
	{
		// Closing the BinaryWriter also closes the stream it wraps.
		m_writer.Dispose();
	}
}
