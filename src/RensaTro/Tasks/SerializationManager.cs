using System.IO;
using Newtonsoft.Json;
using RensaTro.SaveSystem;
using UnityEngine;

namespace RensaTro.Tasks
{
    /// <summary>
    /// Writes saves and profile overviews as JSON files in the profile's save folder and reads them
    /// back.
    /// </summary>
    public static class SerializationManager
    {
        private const string OverviewFileName = "Overview.save";

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            // Task parameters are object[] and some fields are interfaces, so their types are written.
            TypeNameHandling = TypeNameHandling.Auto,
            // Engine value types return their own type from properties such as normalized.
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static void Save(SaveType saveType, string player, string name, SaveData data)
        {
            // A save without a name of its own lacks the fourth '_' part; the type goes there, where
            // SaveManager.FileNameToSaveEntry looks for it.
            string fileName = name.Split('_').Length < 4 ? name + "_" + saveType : name;
            Write(Path.Combine(ProfileFolder(player), fileName + ".save"), data);
        }

        public static void SaveOverview(string player, PlayerProfile profile)
        {
            Write(Path.Combine(ProfileFolder(player), OverviewFileName), profile);
        }

        public static object Load(string path)
        {
            SaveData.Current = JsonConvert.DeserializeObject<SaveData>(File.ReadAllText(path), Settings);
            return SaveData.Current;
        }

        public static PlayerProfile LoadOverview(string profileFolder)
        {
            string path = Path.Combine(profileFolder, OverviewFileName);
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<PlayerProfile>(File.ReadAllText(path), Settings)
                : null;
        }

        /// <summary>
        /// The profile's folder under SaveManager's save path, where it reads saves back.
        /// </summary>
        private static string ProfileFolder(string player)
        {
            return Application.persistentDataPath + MonoSingleton<SaveManager>.Instance.SavePath + player;
        }

        private static void Write(string path, object data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(data, Settings));
        }
    }
}
