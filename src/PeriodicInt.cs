/*
 * A signed integer with two infinities, stored as one serializable int; arithmetic carries
 * infinity through and throws where no finite or infinite result exists.
 */
using System;
using UnityEngine;

/// <summary>
/// An int that can be infinite, e.g. "no limit". int.MaxValue stands for +∞ and int.MinValue for
/// -∞ (finite - ∞), so comparisons, Max and the saved int need no special case.
/// </summary>
[Serializable]
public struct PeriodicInt : IEquatable<PeriodicInt>, IFormattable
{
	public static readonly PeriodicInt PositiveInfinity = int.MaxValue;

	[SerializeField]
	private int m_value;

	private PeriodicInt(int value)
	{
		m_value = value;
	}

	public bool IsInfinity
	{
		// Only these two values are infinite; every int strictly between them is finite.
		get { return m_value == int.MaxValue || m_value == int.MinValue; }
	}

	public static implicit operator PeriodicInt(int value)
	{
		return new PeriodicInt(value);
	}

	/// <summary>
	/// Infinity has no int value and throws.
	/// </summary>
	public static explicit operator int(PeriodicInt value)
	{
		if (value.IsInfinity)
		{
			throw new OverflowException("An infinite PeriodicInt has no int value.");
		}
		return value.m_value;
	}

	public static PeriodicInt operator +(PeriodicInt a, PeriodicInt b)
	{
		if (a.IsInfinity || b.IsInfinity)
		{
			// +∞ plus -∞ throws; two like infinities, or an infinity plus a finite value, give
			// that infinity.
			if (a.IsInfinity && b.IsInfinity && a.m_value != b.m_value)
			{
				throw new InvalidOperationException("∞ - ∞ has no value.");
			}
			return a.IsInfinity ? a : b;
		}
		long sum = (long)a.m_value + b.m_value;
		// A finite sum that lands on either reserved value would read as infinity, so it throws
		// like any other overflow.
		if (sum >= int.MaxValue || sum <= int.MinValue)
		{
			throw new OverflowException();
		}
		return (int)sum;
	}

	public static PeriodicInt operator -(PeriodicInt a)
	{
		// Negation swaps the two infinities; a finite value lies strictly inside the range, so its
		// negation stays finite.
		return a.m_value == int.MaxValue ? int.MinValue : a.m_value == int.MinValue ? int.MaxValue : -a.m_value;
	}

	public static PeriodicInt operator -(PeriodicInt a, PeriodicInt b)
	{
		return a + -b;
	}

	/// <summary>
	/// Ordering the raw ints is correct for infinities too, since int.MaxValue and int.MinValue are
	/// the extremes.
	/// </summary>
	public static bool operator <(PeriodicInt a, PeriodicInt b) { return a.m_value < b.m_value; }
	public static bool operator >(PeriodicInt a, PeriodicInt b) { return a.m_value > b.m_value; }
	public static bool operator <=(PeriodicInt a, PeriodicInt b) { return a.m_value <= b.m_value; }
	public static bool operator >=(PeriodicInt a, PeriodicInt b) { return a.m_value >= b.m_value; }
	public static bool operator ==(PeriodicInt a, PeriodicInt b) { return a.m_value == b.m_value; }
	public static bool operator !=(PeriodicInt a, PeriodicInt b) { return a.m_value != b.m_value; }

	public static PeriodicInt Max(PeriodicInt a, PeriodicInt b)
	{
		return a >= b ? a : b;
	}

	/// <summary>
	/// a / b rounded towards +∞; anything divided by infinity is 0.
	/// </summary>
	public static PeriodicInt DivideRoundUp(PeriodicInt a, PeriodicInt b)
	{
		if (b.IsInfinity)
		{
			return 0;
		}
		if (a.IsInfinity)
		{
			// Infinity divided by a negative finite value flips sign.
			return b.m_value < 0 ? -a : a;
		}
		int q = a.m_value / b.m_value;
		// Truncating division is raised by one only when there is a remainder and both signs
		// match: 7/2 gives 3, then 4, while -7/2 stays -3.
		return a.m_value % b.m_value != 0 && (a.m_value > 0) == (b.m_value > 0) ? q + 1 : q;
	}

	public bool Equals(PeriodicInt other)
	{
		return m_value == other.m_value;
	}

	public override bool Equals(object obj)
	{
		return obj is PeriodicInt other && Equals(other);
	}

	public override int GetHashCode()
	{
		return m_value.GetHashCode();
	}

	public override string ToString()
	{
		return ToString(null, null);
	}

	public string ToString(string format, IFormatProvider formatProvider)
	{
		if (IsInfinity)
		{
			return m_value > 0 ? "∞" : "-∞";
		}
		return m_value.ToString(format, formatProvider);
	}
}
