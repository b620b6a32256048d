// Stand-in for Facepunch.Steamworks' Friend: a Steam user, known here only by id.
namespace Steamworks
{
    public struct Friend
    {
        internal Friend(SteamId id)
        {
            Id = id;
        }

        public SteamId Id { get; }
    }
}
