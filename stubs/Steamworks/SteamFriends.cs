// Stand-in for Facepunch.Steamworks' SteamFriends: rich presence of the signed-in user (shown on standard error) and the
// overlay, which the host opens and closes in the player's place.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamFriends
    {
        private static readonly Queue<bool> _overlay = new Queue<bool>();

        public static event Action<bool> OnGameOverlayActivated;

        public static bool SetRichPresence(string key, string value)
        {
            if (!SteamClient.IsValid)
                return false;
            Console.Error.WriteLine($"Steam: rich presence {key} = {value}");
            return true;
        }

        public static void ClearRichPresence()
        {
            if (SteamClient.IsValid)
                Console.Error.WriteLine("Steam: rich presence cleared");
        }

        /// <summary>Stand-in only: the player opens (true) or closes (false) the overlay; RunCallbacks delivers it.</summary>
        public static void ActivateOverlay(bool active) => _overlay.Enqueue(active);

        internal static void RunCallbacks()
        {
            while (_overlay.Count > 0)
                OnGameOverlayActivated?.Invoke(_overlay.Dequeue());
        }

        /// <summary>A session's listeners and pending events end with it.</summary>
        internal static void Reset()
        {
            OnGameOverlayActivated = null;
            _overlay.Clear();
        }
    }
}
