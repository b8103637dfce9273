using UnityEngine;

public static class GameObjectUtility
{
	/// <summary>
	/// GetComponent that returns null for a null or destroyed object.
	/// </summary>
	public static T GetComponent<T>(GameObject go) where T : Component
	{
		return go != null ? go.GetComponent<T>() : null;
	}

	public static T GetComponent<T>(Component c) where T : Component
	{
		return c != null ? c.GetComponent<T>() : null;
	}

	/// <summary>
	/// The object's T, added first if it has none.
	/// </summary>
	public static T GetOrAddComponent<T>(GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		return component != null ? component : (T)go.AddComponent(typeof(T));
	}
}
