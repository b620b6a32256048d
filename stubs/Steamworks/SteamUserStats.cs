// Stand-in for Facepunch.Steamworks' SteamUserStats: the signed-in user's stats, stored in <data>/Steam/stats.json;
// the game's achievements are not defined here.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static Dictionary<string, int> _stats = new Dictionary<string, int>();

        private static string StatsFile => Path.Combine(SteamClient.Folder, "stats.json");

        public static IEnumerable<Achievement> Achievements => Enumerable.Empty<Achievement>();

        public static bool RequestCurrentStats()
        {
            if (!SteamClient.IsValid)
                return false;
            _stats = File.Exists(StatsFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(StatsFile))
                : new Dictionary<string, int>();
            return true;
        }

        /// <summary>
        /// Any name is accepted, even before RequestCurrentStats; Steam returns false for a stat
        /// the app doesn't define or before stats arrive.
        /// </summary>
        public static bool SetStat(string name, int value)
        {
            if (!SteamClient.IsValid)
                return false;
            _stats[name] = value;
            return true;
        }

        public static bool StoreStats()
        {
            if (!SteamClient.IsValid)
                return false;
            File.WriteAllText(StatsFile, JsonConvert.SerializeObject(_stats, Formatting.Indented));
            return true;
        }
    }
}
