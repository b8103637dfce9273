// Stand-in for Unity's UnityEngine.Camera (perspective, over Screen.width/height) and UnityEngine.Ray.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f; // vertical, degrees

        public Ray ScreenPointToRay(Vector3 position)
        {
            float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
            var dir = new Vector3((2f * position.x / Screen.width - 1f) * t * aspect, (2f * position.y / Screen.height - 1f) * t, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }
}
