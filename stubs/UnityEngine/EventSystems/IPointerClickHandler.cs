// Stand-in for UnityEngine.EventSystems.IPointerClickHandler (engine event interface).
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
