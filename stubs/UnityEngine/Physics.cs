// Stand-in for UnityEngine.Physics (engine physics queries): the world is one ground plane, members the game calls only.
namespace UnityEngine
{
    public static class Physics
    {
        // The ground stands for the terrain: the horizontal plane y = 0, on the Default layer (0).
        private const int GroundLayer = 0;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            if ((layerMask & (1 << GroundLayer)) == 0
                || !new Plane(Vector3.up, Vector3.zero).Raycast(ray, out float enter)
                || enter > maxDistance)
            {
                return false;
            }

            hitInfo = new RaycastHit { point = ray.GetPoint(enter) };
            return true;
        }
    }
}
