// Stand-in for Facepunch.Steamworks' SteamUserStats: stats are kept in memory; no achievements are defined.
using System.Collections.Generic;
using System.Linq;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> _stats = new Dictionary<string, int>();

        public static IEnumerable<Achievement> Achievements => Enumerable.Empty<Achievement>();

        public static bool RequestCurrentStats()
        {
            return true;
        }

        public static bool SetStat(string name, int value)
        {
            _stats[name] = value;
            return true;
        }

        public static bool StoreStats()
        {
            return true;
        }
    }
}
