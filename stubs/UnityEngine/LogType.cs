// Stand-in for UnityEngine.LogType (kind of a log message), with the engine's numeric values.
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
