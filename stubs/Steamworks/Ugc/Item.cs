// Stand-in for Facepunch.Steamworks' Steamworks.Ugc.Item: a workshop item; none are ever returned without Steam, and its actions fail.
using System.Threading.Tasks;

namespace Steamworks.Ugc
{
    public struct Item
    {
        public ulong Id { get; }
        public string Title { get; }
        public string Description { get; }
        public string PreviewImageUrl { get; }
        public string Directory { get; }
        public Friend Owner { get; }
        public uint VotesUp { get; }
        public uint VotesDown { get; }
        public float DownloadAmount { get; }
        public bool IsDownloading { get; }
        public bool IsDownloadPending { get; }

        public Task<bool> Subscribe()
        {
            return Task.FromResult(false);
        }

        public Task<bool> Vote(bool up)
        {
            return Task.FromResult(false);
        }
    }
}
