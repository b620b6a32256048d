// Stand-in for UnityEngine.Networking.DownloadHandlerTexture: the received image as a texture of its size (its pixels
// stay blank); none before anything is received.
namespace UnityEngine.Networking
{
    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture
        {
            get
            {
                if (_data == null)
                    return null;
                var texture = new Texture2D(2, 2);
                texture.LoadImage(_data);
                return texture;
            }
        }
    }
}
