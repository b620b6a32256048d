// Stand-in for UnityEngine.Events.UnityEvent (engine event without arguments).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            // Unity would also invoke the persistent listeners set in the inspector, but this stub
            // has none.
            foreach (UnityAction call in GetCalls())
            {
                call();
            }
        }
    }
}
