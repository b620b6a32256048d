// Stand-in for UnityEngine.UI.ScrollRect: holds its content and scrollbar; nothing is laid out to scroll.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform _content;
        [SerializeField] private Scrollbar _verticalScrollbar;

        public RectTransform content
        {
            get => _content;
            set => _content = value;
        }

        public Scrollbar verticalScrollbar
        {
            get => _verticalScrollbar;
            set => _verticalScrollbar = value;
        }

        public virtual void OnScroll(PointerEventData eventData)
        {
        }
    }
}
