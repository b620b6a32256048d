// Stand-in for UnityEngine.PrimitiveType (engine enum): the constants the game names.
namespace UnityEngine
{
    public enum PrimitiveType
    {
        Cube = 3
    }
}
