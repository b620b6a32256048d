// Stand-in for UnityEngine.EventSystems.IPointerExitHandler (engine event interface).
namespace UnityEngine.EventSystems
{
    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
