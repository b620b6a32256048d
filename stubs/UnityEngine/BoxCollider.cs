// Stand-in for UnityEngine.BoxCollider (engine component): a box of its size around its object, unrotated, for rays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        // Every box collider made, so rays need not search the scenes; destroyed ones are dropped as rays meet them.
        internal static readonly List<BoxCollider> All = new List<BoxCollider>();

        public BoxCollider()
        {
            All.Add(this);
        }

        public Vector3 size { get; set; } = Vector3.one;

        internal bool Hit(Ray ray, out float distance)
        {
            Vector3 centre = transform.position, scale = transform.lossyScale;
            float near = 0f, far = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = Axis(ray.origin, axis), direction = Axis(ray.direction, axis);
                float half = Math.Abs(Axis(size, axis) * Axis(scale, axis)) / 2f;
                float low = Axis(centre, axis) - half, high = Axis(centre, axis) + half;
                if (Math.Abs(direction) < 1e-6f)
                {
                    if (origin < low || origin > high)
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (low - origin) / direction, t2 = (high - origin) / direction;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }

        private static float Axis(Vector3 vector, int axis) => axis == 0 ? vector.x : axis == 1 ? vector.y : vector.z;
    }
}
