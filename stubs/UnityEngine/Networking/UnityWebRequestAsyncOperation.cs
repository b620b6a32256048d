// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation: the operation of a web request's send.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }
}
