// Stand-in for UnityEngine.EventSystems.PointerEventData: the values the host sets for a pointer event.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Values stay default until the host sets them; Unity's input module fills them itself.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }

        public Vector2 delta { get; set; }

        public Vector2 pressPosition { get; set; }

        public Camera pressEventCamera { get; set; }

        public Vector2 scrollDelta { get; set; }
    }
}
