// Stand-in for UnityEngine.EventSystems.IDragHandler (engine event interface).
namespace UnityEngine.EventSystems
{
    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
