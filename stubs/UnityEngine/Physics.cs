// Stand-in for UnityEngine.Physics: rays hit the ground on the Default layer (the terrain surface the host gives, else the
// plane y = 0) and the box colliders of active objects on the layers asked for.
using System;

namespace UnityEngine
{
    public static class Physics
    {
        private const int GroundLayer = 0;
        private const float Step = 0.1f;

        // Where the host gave no terrain, the ground is the plane y = 0.
        internal static Func<int, int, float?> _surface = (x, z) => null;
        internal static float _highest;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = maxDistance;
            bool hit = false;
            if ((layerMask & (1 << GroundLayer)) != 0 && HitGround(ray, maxDistance, out float ground))
            {
                nearest = ground;
                hit = true;
                hitInfo = new RaycastHit { point = ray.GetPoint(ground) };
            }
            BoxCollider.All.RemoveAll(box => box._destroyed);
            foreach (var box in BoxCollider.All)
            {
                if (box.enabled && box.gameObject.Findable && (layerMask & (1 << box.gameObject.layer)) != 0 && box.Hit(ray, out float distance) &&
                    distance <= nearest)
                {
                    nearest = distance;
                    hit = true;
                    hitInfo = new RaycastHit { point = ray.GetPoint(distance), collider = box };
                }
            }
            return hit;
        }

        private static float Surface(Vector3 point) => _surface(Mathf.FloorToInt(point.x), Mathf.FloorToInt(point.z)) ?? 0f;

        // Marches along the ray from where it comes below the highest ground, then narrows the step it crossed the surface in.
        private static bool HitGround(Ray ray, float maxDistance, out float distance)
        {
            distance = 0f;
            float top = Math.Max(_highest, 0f);
            if (ray.origin.y > top)
            {
                if (ray.direction.y >= 0f)
                    return false;
                distance = (ray.origin.y - top) / -ray.direction.y;
            }
            for (; distance <= maxDistance; distance += Step)
            {
                var point = ray.GetPoint(distance);
                if (point.y <= Surface(point))
                {
                    float above = Math.Max(0f, distance - Step);
                    for (int i = 0; i < 10; i++)
                    {
                        float middle = (above + distance) / 2f;
                        if (ray.GetPoint(middle).y <= Surface(ray.GetPoint(middle)))
                            distance = middle;
                        else
                            above = middle;
                    }
                    return true;
                }
                if (point.y < -1f && ray.direction.y <= 0f || point.y > top && ray.direction.y >= 0f)
                    return false;
            }
            return false;
        }
    }
}
