// Stand-in for UnityEngine.Rendering.ShadowCastingMode (engine enum): the constants the game names.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0
    }
}
