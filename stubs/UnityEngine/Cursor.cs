// Stand-in for UnityEngine.Cursor: there is no pointer to draw, so setting the cursor image does nothing.
namespace UnityEngine
{
    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}
