// Stand-in for UnityEngine.Networking.UnityWebRequest: a file:// address is read from the disk at once; there is no network
// here, so a send to any other address fails at once with a connection error.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private readonly string _url;

        public UnityWebRequest(string url)
        {
            _url = url;
        }

        public DownloadHandler downloadHandler { get; set; }

        public string error { get; private set; }

        public bool isNetworkError => error != null;

        // No server is ever reached, so there is never an HTTP error status.
        public bool isHttpError => false;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (!Uri.TryCreate(_url, UriKind.Absolute, out var uri) || !uri.IsFile)
                error = "Cannot connect to destination host";
            else if (!File.Exists(uri.LocalPath))
                error = "Cannot read file";
            else if (downloadHandler != null)
                downloadHandler._data = File.ReadAllBytes(uri.LocalPath);
            return new UnityWebRequestAsyncOperation { _done = true };
        }
    }
}
