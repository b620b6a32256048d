// Stand-in for UnityEngine.Networking.UnityWebRequest: there is no network here, so a send fails at once with a connection error.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public UnityWebRequest(string url)
        {
        }

        public DownloadHandler downloadHandler { get; set; }

        public string error { get; private set; }

        public bool isNetworkError => error != null;

        // No server is ever reached, so there is never an HTTP error status.
        public bool isHttpError => false;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            error = "Cannot connect to destination host";
            return new UnityWebRequestAsyncOperation { _done = true };
        }
    }
}
