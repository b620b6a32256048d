// Stand-in for Facepunch.Steamworks' Friend: a Steam user, known here only by id.
namespace Steamworks
{
    public struct Friend
    {
        public SteamId Id { get; }
    }
}
