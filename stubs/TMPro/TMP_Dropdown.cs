// Stand-in for TMPro.TMP_Dropdown: options and a value kept within them, the caption showing the current option from
// the start; a change fires onValueChanged; no list is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [Serializable]
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public OptionData(string text, Sprite image) : this(text)
            {
                this.image = image;
            }

            public string text { get; set; }

            public Sprite image { get; set; }
        }

        [SerializeField] private TMP_Text _captionText;
        [SerializeField] private List<OptionData> _options = new List<OptionData>();
        [SerializeField] private int _value;
        [SerializeField] private DropdownEvent _onValueChanged = new DropdownEvent();
        private bool _isExpanded;

        public List<OptionData> options => _options;

        public DropdownEvent onValueChanged => _onValueChanged;

        public bool IsExpanded => _isExpanded;

        public int value
        {
            get => _value;
            set => Set(value, true);
        }

        protected override void Start()
        {
            RefreshShownValue();
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                _options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        public void AddOptions(List<OptionData> options)
        {
            _options.AddRange(options);
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
            RefreshShownValue();
        }

        /// <summary>
        /// Sets only the caption text, whereas TMPro also puts the option's image into its caption
        /// image.
        /// </summary>
        public void RefreshShownValue()
        {
            if (_captionText != null) _captionText.text = _value < _options.Count ? _options[_value].text : "";
        }

        /// <summary>
        /// Only sets the flag, whereas TMPro's Show builds and shows the option list.
        /// </summary>
        public void Show()
        {
            if (IsActive() && IsInteractable()) _isExpanded = true;
        }

        /// <summary>
        /// Only clears the flag, whereas TMPro also fades out and destroys the shown list.
        /// </summary>
        public void Hide()
        {
            _isExpanded = false;
        }

        private void Set(int input, bool notify)
        {
            if (_options.Count == 0) return;
            int clamped = Mathf.Clamp(input, 0, _options.Count - 1);
            if (_value == clamped) return;
            _value = clamped;
            RefreshShownValue();
            if (notify) _onValueChanged.Invoke(clamped);
        }
    }
}
