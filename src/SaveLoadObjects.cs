/*
 * Asset holding the registries that saves point into: prefabs by array index and scriptable
 * objects by GUID.
 */
using System;
using UnityEngine;

public class SaveLoadObjects : ScriptableObject
{
	[Tooltip("List of prefabs objects that can be save/loaded. DO NOT REORDER.")]
	public GameObject[] Prefabs;

	[Tooltip("Scriptable Object master lists containing all objects that can be save/loaded. DO NOT REORDER.")]
	public ScriptableObjectList[] ScriptableObjectLists;

	/// <summary>
	/// Lists are searched in order and the first GUID match ends the search; if that match is not a
	/// T, null comes back.
	/// </summary>
	public T GetObjectByUniqueID<T>(Guid uniqueId) where T : PeriodicScriptableObject
	{
		if (uniqueId == Guid.Empty)
		{
			return null;
		}
		foreach (var scriptableObjectList in ScriptableObjectLists)
		{
			var obj = scriptableObjectList.GetObjectByUniqueID(uniqueId);
			if (obj != null)
			{
				return obj as T;
			}
		}
		return null;
	}
}
