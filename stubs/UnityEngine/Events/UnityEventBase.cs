// Stand-in for UnityEngine.Events.UnityEventBase (engine event base): holds runtime listeners in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized: Instantiate does not carry them to a clone.
        [NonSerialized] private readonly List<Delegate> _calls = new List<Delegate>();

        public void RemoveAllListeners()
        {
            _calls.Clear();
        }

        protected void AddCall(Delegate call)
        {
            _calls.Add(call);
        }

        // A copy, so a listener added while invoking waits for the next Invoke.
        protected Delegate[] GetCalls()
        {
            return _calls.ToArray();
        }
    }
}
