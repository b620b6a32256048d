// Stand-in for UnityEngine.EventSystems.BaseEventData (engine event data base).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
