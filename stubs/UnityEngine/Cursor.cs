// Stand-in for UnityEngine.Cursor: there is no pointer to draw; the image set is held, and logged when it changes.
namespace UnityEngine
{
    public static class Cursor
    {
        internal static Texture2D _texture;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            if (texture != _texture)
                Debug.Log("Cursor: " + (texture != null ? texture.name : "none"));
            _texture = texture;
        }
    }
}
