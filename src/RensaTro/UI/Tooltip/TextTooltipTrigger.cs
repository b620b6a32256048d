using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RensaTro.UI.Tooltip
{
    /// <summary>
    /// Shows header and content as a tooltip after the pointer rests on this object for half a
    /// second.
    /// </summary>
    public class TextTooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public string header;
        public string content;
        private Coroutine _delay;

        /// <summary>
        /// Shows the tooltip even with no text; subclasses that fill the tooltip themselves set it.
        /// </summary>
        protected virtual bool _alwaysShow { get; set; }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_alwaysShow || !string.IsNullOrWhiteSpace(header) || !string.IsNullOrWhiteSpace(content))
            {
                _delay = StartCoroutine(ShowTooltip());
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_delay != null)
            {
                StopCoroutine(_delay);
            }

            TooltipManager.HideAll();
        }

        protected virtual IEnumerator ShowTooltip()
        {
            yield return WaitForUnscaledSeconds(.5f);
            TooltipManager.ShowTooltipText(content, header);
        }

        /// <summary>
        /// Unscaled, so the delay still runs while the game is paused.
        /// </summary>
        protected WaitForSecondsRealtime WaitForUnscaledSeconds(float seconds)
        {
            return new WaitForSecondsRealtime(seconds);
        }

        private void OnDisable()
        {
            // A pending tooltip must not appear after the object is hidden.
            if (_delay != null)
            {
                StopCoroutine(_delay);
            }
        }
    }
}
