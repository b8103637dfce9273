using UnityEngine;

/// <summary>
/// Easing from start to end; t runs from 0 to duration (or 1) and is clamped to it.
/// </summary>
public static class Tween
{
	public static float EaseOutQuad(float t, float start, float end, float duration)
	{
		t = Mathf.Clamp01(t / duration);
		return start + (end - start) * t * (2f - t);
	}

	public static Vector2 EaseOutQuad(float t, Vector2 start, Vector2 end, float duration)
	{
		return new Vector2(EaseOutQuad(t, start.x, end.x, duration), EaseOutQuad(t, start.y, end.y, duration));
	}

	public static float EaseOutCubic(float t, float start, float end)
	{
		t = 1f - Mathf.Clamp01(t);
		return start + (end - start) * (1f - t * t * t);
	}
}
