// Stand-in for Facepunch.Steamworks' Steamworks.Ugc.Item: a Workshop item as a query found it; its actions change the
// Workshop folder. Downloads take no time, and a subscribed item is installed in its own Workshop folder.
using System.Linq;
using System.Threading.Tasks;

namespace Steamworks.Ugc
{
    public struct Item
    {
        private readonly WorkshopItem _found;

        internal Item(WorkshopItem found)
        {
            _found = found;
            Id = found.id;
        }

        public ulong Id { get; }
        public string Title => _found?.title;
        public string Description => _found?.description;
        public string PreviewImageUrl => _found?.PreviewFile == null ? null : new System.Uri(_found.PreviewFile).AbsoluteUri;
        public Friend Owner => new Friend(new SteamId { Value = _found?.owner ?? 0 });
        public uint VotesUp => (uint)(_found?.votes.Values.Count(up => up) ?? 0);
        public uint VotesDown => (uint)(_found?.votes.Values.Count(up => !up) ?? 0);
        public float DownloadAmount => 1f;
        public bool IsDownloading => false;
        public bool IsDownloadPending => false;

        public string Directory
        {
            get
            {
                var item = WorkshopItem.Find(Id);
                return item != null && item.subscribers.Contains(SteamClient.SteamId.Value) ? item.ContentFolder : null;
            }
        }

        public Task<bool> Subscribe()
        {
            var item = SteamClient.IsValid ? WorkshopItem.Find(Id) : null;
            if (item != null && !item.subscribers.Contains(SteamClient.SteamId.Value))
            {
                item.subscribers.Add(SteamClient.SteamId.Value);
                item.Save();
            }
            return Task.FromResult(item != null);
        }

        /// <summary>One vote a user: a later vote replaces the earlier one.</summary>
        public Task<bool> Vote(bool up)
        {
            var item = SteamClient.IsValid ? WorkshopItem.Find(Id) : null;
            if (item != null)
            {
                item.votes[SteamClient.SteamId.Value] = up;
                item.Save();
            }
            return Task.FromResult(item != null);
        }
    }
}
