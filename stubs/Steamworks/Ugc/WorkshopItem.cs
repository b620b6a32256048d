// Stand-in only (no Steamworks counterpart): the Workshop as a folder of the data folder, <data>/Workshop. An item is
// <id>.json (its details), <id>/ (the published folder's files) and its preview <id>.jpg (or the preview's extension).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Steamworks.Ugc
{
    internal class WorkshopItem
    {
        public ulong id;
        public string title;
        public string description;
        public string[] tags = new string[0];
        public string preview;
        public ulong owner;
        public Dictionary<ulong, bool> votes = new Dictionary<ulong, bool>();
        public List<ulong> subscribers = new List<ulong>();

        internal static string Folder => Path.Combine(Application.persistentDataPath, "Workshop");

        internal string ContentFolder => Path.Combine(Folder, id.ToString());

        internal string PreviewFile => preview == null ? null : Path.Combine(Folder, preview);

        private string File => Path.Combine(Folder, id + ".json");

        /// <summary>The published items, oldest first.</summary>
        internal static List<WorkshopItem> All() =>
            Directory.Exists(Folder)
                ? Directory.GetFiles(Folder, "*.json").Select(Read).OrderBy(item => item.id).ToList()
                : new List<WorkshopItem>();

        internal static WorkshopItem Find(ulong id)
        {
            var path = Path.Combine(Folder, id + ".json");
            return System.IO.File.Exists(path) ? Read(path) : null;
        }

        internal static ulong NewId() => All().Select(item => item.id).DefaultIfEmpty(0UL).Max() + 1;

        internal void Save()
        {
            Directory.CreateDirectory(Folder);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        internal void Delete()
        {
            if (Directory.Exists(ContentFolder))
                Directory.Delete(ContentFolder, true);
            if (PreviewFile != null)
                System.IO.File.Delete(PreviewFile);
            System.IO.File.Delete(File);
        }

        private static WorkshopItem Read(string path) => JsonConvert.DeserializeObject<WorkshopItem>(System.IO.File.ReadAllText(path));
    }
}
