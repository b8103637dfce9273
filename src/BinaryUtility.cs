using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads what BinaryWriterUtility writes, byte for byte.
/// </summary>
public static class BinaryReaderUtility
{
	public static DateTime ReadDateTime(BinaryReader r)
	{
		return new DateTime(r.ReadInt64());
	}

	public static TimeSpan ReadTimeSpan(BinaryReader r)
	{
		return new TimeSpan(r.ReadInt64());
	}

	public static Vector2 ReadVector2(BinaryReader r)
	{
		return new Vector2(r.ReadSingle(), r.ReadSingle());
	}

	public static Vector3 ReadVector3(BinaryReader r)
	{
		return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
	}

	public static Quaternion ReadQuaternion(BinaryReader r)
	{
		return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
	}

	public static PeriodicInt ReadPeriodicInt(BinaryReader r)
	{
		return r.ReadInt32();
	}

	/// <summary>
	/// 16 raw bytes, no length prefix.
	/// </summary>
	public static Guid ReadGuid(BinaryReader r)
	{
		return new Guid(r.ReadBytes(16));
	}
}

/// <summary>
/// DateTime and TimeSpan as Int64 ticks, vectors and quaternions as their floats, PeriodicInt as an
/// Int32 (infinity as int.MaxValue / int.MinValue), Guid as 16 raw bytes.
/// </summary>
public static class BinaryWriterUtility
{
	public static void Write(BinaryWriter w, DateTime value)
	{
		w.Write(value.Ticks);
	}

	public static void Write(BinaryWriter w, TimeSpan value)
	{
		w.Write(value.Ticks);
	}

	public static void Write(BinaryWriter w, Vector2 value)
	{
		w.Write(value.x);
		w.Write(value.y);
	}

	public static void Write(BinaryWriter w, Vector3 value)
	{
		w.Write(value.x);
		w.Write(value.y);
		w.Write(value.z);
	}

	public static void Write(BinaryWriter w, Quaternion value)
	{
		w.Write(value.x);
		w.Write(value.y);
		w.Write(value.z);
		w.Write(value.w);
	}

	public static void Write(BinaryWriter w, PeriodicInt value)
	{
		w.Write(value.IsInfinity ? (value > 0 ? int.MaxValue : int.MinValue) : (int)value);
	}

	public static void Write(BinaryWriter w, Guid value)
	{
		w.Write(value.ToByteArray());
	}
}
