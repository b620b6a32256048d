// Stand-in for UnityEngine.Networking.DownloadHandlerTexture: nothing is downloaded here, so it has no texture.
namespace UnityEngine.Networking
{
    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; }
    }
}
