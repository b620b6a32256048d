// Stand-in for UnityEngine.EventSystems.IPointerDownHandler (engine event interface).
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
