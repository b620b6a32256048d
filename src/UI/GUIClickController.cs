/*
 * Selectable UI element that sends each pointer click to one of three UnityEvents, chosen by the
 * mouse button used. This lets left, middle and right clicks trigger different actions.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class GUIClickController : Selectable, IPointerClickHandler
    {
        public UnityEvent onLeft;
        public UnityEvent onMiddle;
        public UnityEvent onRight;

        /// <summary>
        /// The EventSystem calls this for each click on this object. Exactly one event fires per
        /// click.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    onLeft.Invoke();
                    break;
                case PointerEventData.InputButton.Middle:
                    onMiddle.Invoke();
                    break;
                case PointerEventData.InputButton.Right:
                    onRight.Invoke();
                    break;
            }
        }
    }
}
