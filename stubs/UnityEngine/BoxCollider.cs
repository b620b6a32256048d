// Stand-in for UnityEngine.BoxCollider (engine component): holds its size.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }
}
