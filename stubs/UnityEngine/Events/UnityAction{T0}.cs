// Stand-in for UnityEngine.Events.UnityAction<T0> (engine delegate).
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
}
