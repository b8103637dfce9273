using System;
using System.Collections.Generic;

public static class RandomUtility
{
	/// <summary>
	/// A uniformly random element, or default for an empty list.
	/// </summary>
	public static T Element<T>(IList<T> list)
	{
		return list.Count == 0 ? default(T) : list[Index(list)];
	}

	public static int Index<T>(IList<T> list)
	{
		return UnityEngine.Random.Range(0, list.Count);
	}

	/// <summary>
	/// An element picked with probability proportional to its weight; entries weighing zero or less
	/// are never picked unless all do, then the pick is uniform.
	/// </summary>
	public static T ElementWeighted<T>(IList<T> list, Func<T, float> weight)
	{
		float total = 0f;
		foreach (T item in list)
		{
			total += Math.Max(0f, weight(item));
		}
		if (total <= 0f)
		{
			return Element(list);
		}
		float r = UnityEngine.Random.Range(0f, total);
		T last = default(T);
		foreach (T item in list)
		{
			float w = weight(item);
			if (w <= 0f)
			{
				continue;
			}
			last = item;
			if (r < w)
			{
				return item;
			}
			r -= w;
		}
		return last;
	}
}
