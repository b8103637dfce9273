/*
 * Wraps an integer efficiency level. Its speed multiplier and color are looked up in the global
 * FactoryEfficiencies table on every read. Equality and hashing use only Level. The value converts
 * to int implicitly and from int explicitly.
 */
using System;
using UnityEngine;

[Serializable]
public struct EfficiencyLevel : IEquatable<EfficiencyLevel>
{
	/// <summary>
	/// Level is used directly as the index, so each read of SpeedMultiplier or Color repeats this
	/// lookup.
	/// </summary>
	private EfficiencyLevelData Data => GlobalManager.Instance.GlobalData.FactoryEfficiencies[Level];

	public int Level;

	public float SpeedMultiplier => Data.SpeedMultiplier;

	public Color Color => Data.Color;

	public EfficiencyLevel(int level)
	{
		Level = level;
	}

	public static EfficiencyLevel Zero => new EfficiencyLevel(0);

	/// <summary>
	/// The lowest level surface tiles get.
	/// </summary>
	public static EfficiencyLevel Spotty => new EfficiencyLevel(1);

	public override string ToString()
	{
		return "Efficiency " + Level;
	}

	public bool Equals(EfficiencyLevel other)
	{
		return other.Level == Level;
	}

	public override bool Equals(object obj)
	{
		if (obj is EfficiencyLevel other)
		{
			return Equals(other);
		}
		return false;
	}

	public override int GetHashCode()
	{
		return Level.GetHashCode();
	}

	public static implicit operator int(EfficiencyLevel e)
	{
		return e.Level;
	}

	public static explicit operator EfficiencyLevel(int e)
	{
		return new EfficiencyLevel(e);
	}

	/// <summary>
	/// Builds a new value one level higher without consulting the table, so 1 becomes 2.
	/// </summary>
	public static EfficiencyLevel operator ++(EfficiencyLevel e)
	{
		return new EfficiencyLevel(e.Level + 1);
	}
}
