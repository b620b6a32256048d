// Stand-in for Facepunch.Steamworks' SteamUGC: downloads and deletions of items in the Workshop folder.
using System.Threading.Tasks;
using Steamworks.Ugc;

namespace Steamworks
{
    public static class SteamUGC
    {
        /// <summary>Starts a download: true for an item that exists; it is done at once.</summary>
        public static bool Download(ulong fileId)
        {
            return SteamClient.IsValid && WorkshopItem.Find(fileId) != null;
        }

        /// <summary>Only the item's owner may delete it.</summary>
        public static Task<bool> DeleteFileAsync(ulong fileId)
        {
            var item = SteamClient.IsValid ? WorkshopItem.Find(fileId) : null;
            if (item == null || item.owner != SteamClient.SteamId.Value)
                return Task.FromResult(false);
            item.Delete();
            return Task.FromResult(true);
        }
    }
}
