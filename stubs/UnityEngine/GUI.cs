// Stand-in for UnityEngine.GUI (immediate-mode GUI): draws nothing; keeps the texts each object's OnGUI drew in the last frame,
// and a text field returns its text with what the host typed into that object's field.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>The object whose script's OnGUI runs.</summary>
        internal static GameObject _drawing;

        private static Dictionary<GameObject, List<string>> _drawn = new Dictionary<GameObject, List<string>>();
        private static Dictionary<GameObject, List<string>> _drawingNow = new Dictionary<GameObject, List<string>>();
        private static readonly Dictionary<GameObject, string> _typed = new Dictionary<GameObject, string>();

        public static void Box(Rect position, string text) => Draw(text);

        public static void Label(Rect position, string text) => Draw(text);

        public static string TextField(Rect position, string text)
        {
            if (_typed.TryGetValue(_drawing, out var typed))
            {
                text += typed;
                _typed.Remove(_drawing);
            }
            Draw("[" + text + "]");
            return text;
        }

        /// <summary>
        /// Gives back the scroll position it was passed, since nothing scrolls in this stub,
        /// whereas Unity returns it changed by the user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;

        public static void EndScrollView()
        {
        }

        private static void Draw(string text)
        {
            if (!string.IsNullOrEmpty(text))
                (_drawingNow.TryGetValue(_drawing, out var texts) ? texts : _drawingNow[_drawing] = new List<string>()).Add(text);
        }

        internal static void BeginFrame() => _drawingNow = new Dictionary<GameObject, List<string>>();

        internal static void EndFrame()
        {
            _drawn = _drawingNow;
            _drawing = null;
        }

        internal static bool Type(GameObject target, string text)
        {
            if (!Drawn(target).Any(drawn => drawn.StartsWith("[")))
                return false;
            _typed[target] = (_typed.TryGetValue(target, out var typed) ? typed : "") + text;
            return true;
        }

        internal static IEnumerable<string> Drawn(GameObject target) =>
            _drawn.TryGetValue(target, out var texts) ? texts : Enumerable.Empty<string>();
    }
}
