// Stand-in for UnityEngine.Camera (engine component): projection math from its transform and the screen, renders nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        /// <summary>
        /// The first enabled camera tagged "MainCamera" in the loaded scenes.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        // Half the view's width and height at distance 1 (perspective) or in world units (orthographic).
        private Vector2 HalfExtent()
        {
            float aspect = pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
            float halfHeight = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector2 half = HalfExtent();
            float nx = (2f * pos.x / pixelWidth - 1f) * half.x;
            float ny = (2f * pos.y / pixelHeight - 1f) * half.y;
            Quaternion rotation = transform.rotation;
            return orthographic
                ? new Ray(transform.position + rotation * new Vector3(nx, ny, 0f), rotation * Vector3.forward)
                : new Ray(transform.position, rotation * new Vector3(nx, ny, 1f));
        }

        public Ray ViewportPointToRay(Vector3 pos) => ScreenPointToRay(new Vector3(pos.x * pixelWidth, pos.y * pixelHeight, pos.z));

        /// <summary>
        /// Pixels from the bottom left; z is the distance in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtent();
            float depth = orthographic ? 1f : local.z;
            return new Vector3(
                (local.x / (depth * half.x) + 1f) * 0.5f * pixelWidth,
                (local.y / (depth * half.y) + 1f) * 0.5f * pixelHeight,
                local.z);
        }
    }
}
