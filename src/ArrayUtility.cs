using System;

public static class ArrayUtility
{
	/// <summary>
	/// The index of the first element equal to value, or -1.
	/// </summary>
	public static int IndexOf<T>(T[] array, T value)
	{
		return Array.IndexOf(array, value);
	}

	public static bool Contains<T>(T[] array, T value)
	{
		return IndexOf(array, value) >= 0;
	}
}
