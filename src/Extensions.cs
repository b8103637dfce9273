using System;
using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
	/// <summary>
	/// Adds item unless the list already contains it; true if added.
	/// </summary>
	public static bool AddUnique<T>(this IList<T> list, T item)
	{
		if (list.Contains(item))
		{
			return false;
		}
		list.Add(item);
		return true;
	}

	/// <summary>
	/// Appends the items without clearing the list.
	/// </summary>
	public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
	{
		foreach (T item in items)
		{
			list.Add(item);
		}
	}

	public static T ElementWeighted<T>(this IList<T> list, Func<T, float> weight)
	{
		return RandomUtility.ElementWeighted(list, weight);
	}

	/// <summary>
	/// index wrapped into [0, Count) at both ends.
	/// </summary>
	public static int WrapInRange<T>(this IList<T> list, int index)
	{
		return MathUtility.Mod(index, list.Count);
	}
}

public static class GameObjectExtensions
{
	public static T GetOrAddComponent<T>(this GameObject go) where T : Component
	{
		return GameObjectUtility.GetOrAddComponent<T>(go);
	}

	public static T GetOrAddComponent<T>(this Component c) where T : Component
	{
		return GameObjectUtility.GetOrAddComponent<T>(c.gameObject);
	}
}
