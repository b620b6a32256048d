// Stand-in for Facepunch.Steamworks' Steamworks.Ugc.PublishResult: the outcome of a workshop upload.
namespace Steamworks.Ugc
{
    public struct PublishResult
    {
        public bool Success { get; }
    }
}
