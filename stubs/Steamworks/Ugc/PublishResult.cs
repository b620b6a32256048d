// Stand-in for Facepunch.Steamworks' Steamworks.Ugc.PublishResult: the outcome of a workshop upload.
namespace Steamworks.Ugc
{
    public struct PublishResult
    {
        internal PublishResult(bool success)
        {
            Success = success;
        }

        public bool Success { get; }
    }
}
