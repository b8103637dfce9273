// Stand-in for Unity's UnityEngine.Camera (perspective projection over Screen.width/height) and UnityEngine.Ray.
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
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        // The first enabled camera of the active objects (the stand-in has no tags).
        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.enabled);
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        // Camera space: x right, y up, z forward (distance in front of the camera).
        Vector3 ScreenToCamera(Vector3 p)
        {
            float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3((2f * p.x / Screen.width - 1f) * t * aspect * p.z, (2f * p.y / Screen.height - 1f) * t * p.z, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * ScreenToCamera(position);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3((c.x / (c.z * t * aspect) + 1f) / 2f * Screen.width, (c.y / (c.z * t) + 1f) / 2f * Screen.height, c.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            position.z = nearClipPlane;
            Vector3 near = ScreenToWorldPoint(position);
            return new Ray(near, near - transform.position);
        }
    }
}
