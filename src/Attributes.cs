using System;
using UnityEngine;

/// <summary>
/// Replaces the inspector label of a field.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DisplayNameAttribute : PropertyAttribute
{
	public readonly string Name;

	public DisplayNameAttribute(string name)
	{
		Name = name;
	}
}

/// <summary>
/// Shows a [Flags] enum field as a multi-select mask in the inspector.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumFlagAttribute : PropertyAttribute
{
}
