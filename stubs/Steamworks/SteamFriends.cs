// Stand-in for Facepunch.Steamworks' SteamFriends: no Steam behind it; no overlay, no rich presence.
using System;

namespace Steamworks
{
    public static class SteamFriends
    {
        public static event Action<bool> OnGameOverlayActivated;

        public static bool SetRichPresence(string key, string value)
        {
            return false;
        }

        public static void ClearRichPresence()
        {
        }
    }
}
