// Stand-in for UnityEngine.Networking.DownloadHandler (base of the download handlers).
namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
    }
}
