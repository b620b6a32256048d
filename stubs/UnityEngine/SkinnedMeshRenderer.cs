// Stand-in for UnityEngine.SkinnedMeshRenderer: a Renderer.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
