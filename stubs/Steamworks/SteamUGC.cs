// Stand-in for Facepunch.Steamworks' SteamUGC: no Steam behind it; workshop downloads and deletions fail.
using System.Threading.Tasks;

namespace Steamworks
{
    public static class SteamUGC
    {
        public static bool Download(ulong fileId)
        {
            return false;
        }

        public static Task<bool> DeleteFileAsync(ulong fileId)
        {
            return Task.FromResult(false);
        }
    }
}
