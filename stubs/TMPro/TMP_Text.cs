// Stand-in for TMPro.TMP_Text: holds its text and font; renders nothing. Not abstract, so a scene field of this type can be given a blank one.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [SerializeField] private string _text = "";
        [SerializeField] private TMP_FontAsset _font;

        public string text
        {
            get => _text;
            set => _text = value;
        }

        public TMP_FontAsset font
        {
            get => _font;
            set => _font = value;
        }

        public void SetText(string sourceText)
        {
            _text = sourceText;
        }
    }
}
