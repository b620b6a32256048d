// Stand-in for UnityEngine.EventSystems.IPointerEnterHandler (engine event interface).
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
