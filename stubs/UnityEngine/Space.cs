// Stand-in for UnityEngine.Space (engine enum): the frame a Transform move or turn is given in.
namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }
}
