// Stand-in for UnityEngine.UI.Text: holds its text; renders nothing.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] private string _text = "";

        public string text
        {
            get => _text;
            set => _text = value;
        }
    }
}
