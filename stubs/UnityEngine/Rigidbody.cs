// Stand-in for UnityEngine.Rigidbody (engine component): the game only finds and removes it.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
    }
}
