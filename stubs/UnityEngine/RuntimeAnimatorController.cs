// Stand-in for UnityEngine.RuntimeAnimatorController (animation state machine asset): a blank asset.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }
}
