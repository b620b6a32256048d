// Stand-in for UnityEngine.Events.UnityAction (engine delegate).
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
