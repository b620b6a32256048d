// Stand-in for UnityEngine.Resources: Load reads <assets>/Resources/<path>.<ext>, an asset file for .json, else a TextAsset.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.AddressableAssets;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        private static string _folder;

        public static T Load<T>(string path) where T : Object
        {
            if (!_loaded.TryGetValue(path, out var asset))
                _loaded[path] = asset = Read(path);
            // Only the first file by that name is read, and one of the wrong type gives null,
            // where Unity loads an asset of type T at the path.
            return asset as T;
        }

        internal static void Reset(string assetsFolder)
        {
            foreach (var asset in _loaded.Values.Where(asset => !ReferenceEquals(asset, null)))
                asset._destroyed = true;
            _loaded.Clear();
            _folder = Path.Combine(assetsFolder, "Resources");
        }

        private static Object Read(string path)
        {
            var folder = Path.Combine(_folder, Path.GetDirectoryName(path));
            var file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault()
                : null;
            if (file == null)
                return null;
            if (file.EndsWith(".json"))
                return AssetFile.Read(file, out _, out _);
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
    }
}
