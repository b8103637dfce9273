/*
 * Registries of scriptable objects that can be searched by GUID. The abstract base fixes the
 * lookup and enumeration contract, and the generic subclass implements it over a serialized
 * Elements array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ScriptableObjectList : PeriodicScriptableObject, IEnumerable<PeriodicScriptableObject>
{
	public abstract int IndexOf(PeriodicScriptableObject obj);
	public abstract PeriodicScriptableObject GetElement(int index);

	public abstract IEnumerator<PeriodicScriptableObject> GetEnumerator();

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public PeriodicScriptableObject GetObjectByUniqueID(Guid uniqueId)
	{
		// Linear scan in enumeration order; the first element with a matching GUID wins, and null
		// means no match.
		foreach (var element in this)
		{
			if (element.UniqueID == uniqueId)
			{
				return element;
			}
		}
		return null;
	}
}

// You do not need to implement the interface if you use this class
public abstract class ScriptableObjectList<T> : ScriptableObjectList, IEnumerable<T> where T : PeriodicScriptableObject
{
	public T[] Elements;

	public int Count { get { return Elements.Length; } }

	/// <summary>
	/// Returns -1 when obj is not in the array.
	/// </summary>
	public override int IndexOf(PeriodicScriptableObject obj)
	{
		return Array.IndexOf(Elements, obj);
	}

	public override PeriodicScriptableObject GetElement(int index)
	{
		return Elements[index];
	}

	public override IEnumerator<PeriodicScriptableObject> GetEnumerator()
	{
		// The cast relies on array covariance, which holds because T is constrained to a reference
		// type.
		return ((IEnumerable<PeriodicScriptableObject>) Elements).GetEnumerator();
	}

	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		return ((IEnumerable<T>) Elements).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return ((IEnumerable<T>) Elements).GetEnumerator();
	}

	public static implicit operator T[](ScriptableObjectList<T> list)
	{
		// Returns the same array, not a copy, so changes made through it alter the list.
		return list.Elements;
	}
}
