// Stand-in for UnityEngine.CursorMode (hardware or software cursor): a value only.
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto = 0
    }
}
