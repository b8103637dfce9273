/*
 * An asset holding an editable array of colors, such as star colors.
 */
using UnityEngine;

[CreateAssetMenu]
public class ColorList : PeriodicScriptableObject
{
	[Tooltip("The colors")]
	public Color[] Colors;
}
