// Stand-in for UnityEngine.Collider (engine component): holds its values; Physics does not test colliders.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
