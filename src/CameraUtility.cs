using UnityEngine;

public static class CameraUtility
{
	/// <summary>
	/// The point on the world plane z = 0 under a screen point.
	/// </summary>
	public static Vector3 ScreenToWorldPoint2D(Camera camera, Vector2 screenPoint)
	{
		Ray ray = camera.ScreenPointToRay(screenPoint);
		return ray.GetPoint(-ray.origin.z / ray.direction.z);
	}
}
