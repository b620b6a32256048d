// Stand-in for ModTool's Mod: a folder holding <name>.info and asset files in the assets/ JSON format.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ModTool.Shared;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

namespace ModTool
{
    public class Mod
    {
        private readonly List<Object> _assets = new List<Object>();

        internal Mod(string path)
        {
            Folder = path;
            name = Path.GetFileName(path);
            modInfo = JsonUtility.FromJson<ModInfo>(File.ReadAllText(Path.Combine(path, name + ".info")));
        }

        public event Action<Mod> Loaded;

        internal string Folder { get; }
        public string name { get; }
        public ModInfo modInfo { get; }
        public LoadState loadState { get; private set; }

        // Kept in the mod's info in memory; nothing writes it back to the file.
        public bool isEnabled
        {
            get => modInfo.isEnabled;
            set => modInfo.isEnabled = value;
        }

        public ModContent contentType => AssetFiles().Any() ? ModContent.Assets : ModContent.None;

        public void Load()
        {
            if (loadState != LoadState.Loaded)
            {
                _assets.AddRange(AssetFile.Add(AssetFiles()));
                loadState = LoadState.Loaded;
            }

            Loaded?.Invoke(this);
        }

        public T[] GetAssets<T>()
        {
            return _assets.OfType<T>().ToArray();
        }

        private string[] AssetFiles()
        {
            return Directory.GetFiles(Folder, "*.json", SearchOption.AllDirectories);
        }
    }
}
