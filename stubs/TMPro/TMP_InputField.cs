// Stand-in for TMPro.TMP_InputField: a change of text fires onValueChanged; the host types by selecting, setting text, deselecting.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string _text = "";
        [SerializeField] private bool _onFocusSelectAll = true;
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();
        [SerializeField] private SelectionEvent _onSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent _onDeselect = new SelectionEvent();

        public OnChangeEvent onValueChanged => _onValueChanged;

        public SelectionEvent onSelect => _onSelect;

        public SelectionEvent onDeselect => _onDeselect;

        /// <summary>
        /// The setting is only stored, and the stub never selects text on focus.
        /// </summary>
        public bool onFocusSelectAll
        {
            get => _onFocusSelectAll;
            set => _onFocusSelectAll = value;
        }

        public string text
        {
            get => _text;
            set
            {
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                _onValueChanged.Invoke(value);
            }
        }

        public void SetTextWithoutNotify(string input)
        {
            _text = input ?? "";
        }

        /// <summary>
        /// Only fires onSelect, whereas TMPro's field also activates for typing and runs the base
        /// Selectable handler.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
            _onSelect.Invoke(_text);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            _onDeselect.Invoke(_text);
        }
    }
}
