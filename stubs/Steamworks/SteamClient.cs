// Stand-in for Facepunch.Steamworks' SteamClient: a sign-in session with no Steam behind it. Init signs in a local user
// whose name and id are made up once a data folder (<data>/Steam/user.json); Shutdown ends the session.
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Steamworks
{
    public static class SteamClient
    {
        public static string Name { get; private set; }

        public static SteamId SteamId { get; private set; }

        internal static bool IsValid { get; private set; }

        /// <summary>The signed-in user's folder: user.json and stats.json.</summary>
        internal static string Folder => Path.Combine(Application.persistentDataPath, "Steam");

        public static void Init(uint appid)
        {
            var file = Path.Combine(Folder, "user.json");
            if (!File.Exists(file))
            {
                var random = new System.Random();
                Directory.CreateDirectory(Folder);
                File.WriteAllText(file, new JObject
                {
                    ["name"] = "Player" + random.Next(1000, 10000),
                    ["id"] = 76561197960265728UL + (ulong)random.Next(1, int.MaxValue)
                }.ToString());
            }
            var user = JObject.Parse(File.ReadAllText(file));
            SteamFriends.Reset();
            Name = (string)user["name"];
            SteamId = new SteamId { Value = (ulong)user["id"] };
            IsValid = true;
            Console.Error.WriteLine($"Steam: signed in as {Name} ({SteamId.Value})");
        }

        /// <summary>Delivers what happened since the last call: the overlay opening or closing.</summary>
        public static void RunCallbacks()
        {
            if (IsValid)
                SteamFriends.RunCallbacks();
        }

        public static void Shutdown()
        {
            SteamFriends.Reset();
            IsValid = false;
            Name = null;
            SteamId = default;
            Console.Error.WriteLine("Steam: session ended");
        }
    }
}
