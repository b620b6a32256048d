using System;
using TMPro;
using UnityEngine.UI;

namespace RensaTro.UI.Tooltip
{
    /// <summary>
    /// A tooltip of a header and a content text; the header is hidden when empty.
    /// </summary>
    public class TextTooltip : BaseTooltip
    {
        public TMP_Text headerField;
        public TMP_Text contentField;
        public LayoutElement layoutElement;
        public int characterWrapLimit = 80;

        /// <summary>
        /// Lets the layout element wrap long texts; tooltips with a layout of their own turn it off.
        /// </summary>
        protected virtual bool setLayoutElem { get; set; } = true;

        public void SetTooltipText(string content, string header = "")
        {
            SetPosition();
            headerField.gameObject.SetActive(!string.IsNullOrEmpty(header));
            headerField.text = header;
            contentField.text = content;
            if (setLayoutElem)
            {
                layoutElement.enabled = Math.Max(header?.Length ?? 0, content?.Length ?? 0) > characterWrapLimit;
            }
        }
    }
}
