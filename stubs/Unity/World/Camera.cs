// Stands in for Unity's Camera: a perspective projection onto the whole screen (Screen.width x Screen.height).
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float NearClipPlane = 0.3f;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                return GameObject.AllLive.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .SelectMany(g => g.components).OfType<Camera>().FirstOrDefault(c => c.enabled);
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 1000f;
        // Null draws to the screen.
        public RenderTexture targetTexture { get; set; }

        float TanHalfFov { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); } }
        float Aspect { get { return Screen.width / (float)Screen.height; } }

        // x, y from 0 to 1 across the view (0, 0 bottom left); z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(0.5f + p.x / (p.z * TanHalfFov * Aspect) / 2f, 0.5f + p.y / (p.z * TanHalfFov) / 2f, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // The ray from the near plane through a screen point (pixels, 0, 0 bottom left).
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * TanHalfFov * Aspect, (position.y / Screen.height * 2f - 1f) * TanHalfFov, 1f);
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * (local * NearClipPlane), rotation * local);
        }
    }
}
