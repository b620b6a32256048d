// Stand-in for UnityEngine.Plane (engine value type): a plane by normal and distance, members the game calls only.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Plane
    {
        private Vector3 _normal;
        private float _distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = inNormal.Normalized();
            _distance = -Vector3.Dot(_normal, inPoint);
        }

        /// <summary>
        /// True when the ray meets the plane in front of its origin; enter is the distance along the ray
        /// (0 when parallel, negative when the plane is behind).
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float facing = Vector3.Dot(ray.direction, _normal);
            if (Math.Abs(facing) < 1e-6f)
            {
                enter = 0f;
                return false;
            }

            enter = -(Vector3.Dot(ray.origin, _normal) + _distance) / facing;
            return enter > 0f;
        }
    }
}
