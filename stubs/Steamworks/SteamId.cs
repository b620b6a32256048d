// Stand-in for Facepunch.Steamworks' SteamId: a Steam account id.
namespace Steamworks
{
    public struct SteamId
    {
        public ulong Value;
    }
}
