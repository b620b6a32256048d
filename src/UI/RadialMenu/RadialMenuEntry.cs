/*
 * One clickable icon in the radial menu. A click runs the callback set through SetCallback,
 * hovering scales the icon to 1.5 times and back, and SetName places the name in a tooltip.
 */
using System;
using RensaTro.UI.Tooltip;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.RadialMenu
{
    public class RadialMenuEntry : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        public RawImage icon;

        [SerializeField]
        public TextTooltipTrigger tooltip;
        
        public delegate void RadialMenuEntryDelegate(RadialMenuEntry pEntry);
        
        
        private string _name;
        
        private RectTransform _rect;
        private Action _callback;

        private void Awake()
        {
            // Hover scaling is applied to the icon's rect, not the entry's own rect, which
            // RadialMenu scales and moves for its open and close animations.
            _rect = icon.GetComponent<RectTransform>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // SetCallback must have been called before the entry can be clicked.
            _callback.Invoke();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _rect
                .LeanScale(Vector3.one * 1.5f, 0.3f)
                .setEaseOutQuad();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _rect
                .LeanScale(Vector3.one, 0.3f)
                .setEaseOutQuad();
        }

        public void SetName(string pName) {
            tooltip.content = pName;
        }

        public void SetIcon(Texture pIcon, Color color) {
            icon.texture = pIcon;
            icon.color = color;
        }

        public void SetCallback(Action callback)
        {
            _callback = callback;
        }

        public override string ToString() {
            return _name;
        }
    }
}
