// Stand-in for Facepunch.Steamworks' SteamClient: no Steam behind it; Init fails as it does when Steam is not running.
using System;

namespace Steamworks
{
    public static class SteamClient
    {
        public static string Name => null;

        public static SteamId SteamId => default;

        public static void Init(uint appid)
        {
            throw new Exception("Steam is not running");
        }

        public static void RunCallbacks()
        {
        }

        public static void Shutdown()
        {
        }
    }
}
