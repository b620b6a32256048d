// Stand-in for ModTool's ModManager: one Mod per folder with a <name>.info under <game folder>/Mods, where the game puts mods.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace ModTool
{
    public static class ModManager
    {
        private static readonly List<Mod> _mods = new List<Mod>();
        private static string _scannedFolder;

        public static event Action<Mod> ModFound;
        public static event Action<Mod> ModRemoved;

        public static IReadOnlyList<Mod> mods
        {
            get
            {
                // Scanned on first use, and again when the host points the game at another folder.
                if (_scannedFolder != ModsFolder)
                    Refresh();
                return _mods;
            }
        }

        private static string ModsFolder => Path.Combine(Path.GetDirectoryName(Application.dataPath), "Mods");

        public static void Refresh()
        {
            _scannedFolder = ModsFolder;
            var paths = Directory.Exists(_scannedFolder)
                ? Directory.GetDirectories(_scannedFolder)
                    .Where(p => File.Exists(Path.Combine(p, Path.GetFileName(p) + ".info")))
                    .OrderBy(p => p, StringComparer.Ordinal).ToList()
                : new List<string>();

            foreach (var mod in _mods.Where(m => !paths.Contains(m.Folder)).ToList())
            {
                _mods.Remove(mod);
                ModRemoved?.Invoke(mod);
            }

            foreach (var path in paths.Where(p => _mods.All(m => m.Folder != p)))
            {
                var mod = new Mod(path);
                _mods.Add(mod);
                ModFound?.Invoke(mod);
            }
        }
    }
}
