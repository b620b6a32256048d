// Stand-in for UnityEngine.TextureFormat (engine enum): the constants the game names.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }
}
