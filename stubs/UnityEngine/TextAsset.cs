// Stand-in for UnityEngine.TextAsset: a text file asset holding its text.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] private string _text = "";

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            _text = text;
        }

        public string text => _text;
    }
}
