// Stand-in for UnityEngine.Canvas: holds its scale factor; lays out and draws nothing.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;

        public static void ForceUpdateCanvases()
        {
        }
    }
}
