using System;
using UnityEngine;

[Serializable]
public struct Range1D
{
	public float Min;
	public float Max;

	public Range1D(float min, float max)
	{
		Min = min;
		Max = max;
	}

	/// <summary>
	/// A uniform value in [Min, Max].
	/// </summary>
	public float Random()
	{
		return UnityEngine.Random.Range(Min, Max);
	}

	/// <summary>
	/// The value at t (clamped to 0-1) between Min and Max.
	/// </summary>
	public float Sample(float t)
	{
		return Mathf.Lerp(Min, Max, t);
	}

	/// <summary>
	/// Where value lies between Min and Max, 0-1; the inverse of Sample.
	/// </summary>
	public float Normalize(float value)
	{
		return Mathf.InverseLerp(Min, Max, value);
	}
}

[Serializable]
public struct Range1Di
{
	public int Min;
	public int Max;

	public Range1Di(int min, int max)
	{
		Min = min;
		Max = max;
	}

	/// <summary>
	/// A uniform value in [Min, Max], both included.
	/// </summary>
	public int Random()
	{
		return UnityEngine.Random.Range(Min, Max + 1);
	}
}
