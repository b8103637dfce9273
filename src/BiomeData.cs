/*
 * Defines biome assets that pair a display name with a planet surface sprite, plus a list asset
 * type that collects them.
 */
using UnityEngine;

[CreateAssetMenu]
public class BiomeData : PeriodicScriptableObject, IDisplayName
{
	[Tooltip("The display name of this biome.")]
	public string DisplayName = "";

	[Tooltip("The planet sprite for this biome.")]
	public Sprite SurfaceSprite;

	public string GetDisplayName() => DisplayName;
}

public class BiomeDataList : ScriptableObjectList<BiomeData> { }
