// Stand-in for UnityEngine.EventSystems.EventSystem: the first enabled one is current; the pointer is over the UI object the host put it on.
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

        /// <summary>Set by the host (EngineHost.PointerOver).</summary>
        internal static GameObject _pointerOver;

        public bool IsPointerOverGameObject()
        {
            return _pointerOver != null && _pointerOver.activeInHierarchy;
        }
    }
}
