// Stand-in for UnityEngine.Events.UnityEvent<T0> (engine event with one argument).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void Invoke(T0 arg0)
        {
            // Only runtime listeners run here, while Unity also invokes the persistent ones set in
            // the inspector.
            foreach (UnityAction<T0> call in GetCalls())
            {
                call(arg0);
            }
        }
    }
}
