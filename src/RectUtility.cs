/*
 * Builds a square Rect of the given side centred on a point.
 */
using UnityEngine;

public static class RectUtility
{
	public static Rect CreateCenteredSquare(Vector2 center, float size)
	{
		return new Rect(center.x - size / 2f, center.y - size / 2f, size, size);
	}
}
