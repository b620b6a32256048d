// Stand-in for UnityEngine.Avatar (animation rig asset): a blank asset.
namespace UnityEngine
{
    public class Avatar : Object
    {
    }
}
