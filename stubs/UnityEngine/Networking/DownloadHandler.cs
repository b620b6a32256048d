// Stand-in for UnityEngine.Networking.DownloadHandler (base of the download handlers): holds what a request received.
namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] _data;
    }
}
