// Stand-in for UnityEngine.EventSystems.EventSystem: the first enabled one is current; no pointer is over UI.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        public static EventSystem current => _systems.Find(system => system != null);

        protected virtual void OnEnable()
        {
            _systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            _systems.Remove(this);
        }

        // The stand-in's pointer raycasts against no UI, so it is never over an object.
        public bool IsPointerOverGameObject()
        {
            return false;
        }
    }
}
