// Stand-in for UnityEngine.RaycastHit (engine value type): what a Physics.Raycast hit, members the game calls only.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
    }
}
