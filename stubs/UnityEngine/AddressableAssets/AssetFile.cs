// Stand-in for the Addressables asset data: one JSON file per asset (key, labels, type, fields) anywhere under the assets folder;
// a prefab is a GameObject asset with its components and children.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.AddressableAssets
{
    public static class AssetFile
    {
        private static readonly JsonSerializer Fields =
            JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new FieldContractResolver(new ReferenceConverter()) });

        private static readonly List<Entry> _entries = new List<Entry>();
        // The prefab whose fields are being read: "./path" references resolve below it.
        private static GameObject _prefabRoot;
        private static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();

        /// <summary>
        /// Creates the asset an asset file describes: an object of its "type" (a full type name), named after "name" or
        /// else the key's file name, with its serialized fields read from "fields". A field of an engine object type holds
        /// the key of another asset file, or gets a blank placeholder named after the key if no file has it. Unset
        /// fields are filled as deserialization fills them.
        /// </summary>
        public static Object Read(string path, out string key, out string[] labels)
        {
            var entry = new Entry(path);
            key = entry.Key;
            labels = entry.Labels;
            return entry.Load();
        }

        /// <summary>
        /// Adds asset files from outside the assets folder (a mod's): they and the assets can refer to each other by key.
        /// Returns what they describe, in the order given.
        /// </summary>
        public static List<Object> Add(IEnumerable<string> paths)
        {
            var added = paths.Select(path => new Entry(path)).ToList();
            _entries.AddRange(added);
            return added.Select(entry => entry.Load()).ToList();
        }

        /// <summary>Lists the asset files under the folder (leaving out its Resources folder); assets load when first asked for.</summary>
        internal static void Index(string assetsFolder)
        {
            foreach (var asset in _entries.Select(e => e.Asset).Concat(_placeholders.Values).Where(a => !ReferenceEquals(a, null)))
                asset._destroyed = true;
            _entries.Clear();
            _placeholders.Clear();
            if (!Directory.Exists(assetsFolder))
                return;
            var resources = Path.Combine(Path.GetFullPath(assetsFolder), "Resources") + Path.DirectorySeparatorChar;
            _entries.AddRange(Directory.GetFiles(Path.GetFullPath(assetsFolder), "*.json", SearchOption.AllDirectories)
                .Where(path => !path.StartsWith(resources))
                .OrderBy(path => path, StringComparer.Ordinal)
                .Select(path => new Entry(path)));
        }

        /// <summary>The assets whose key is, or whose labels include, the given key, in file order.</summary>
        internal static List<Object> Matching(string key) =>
            _entries.Where(e => e.Key == key || e.Labels.Contains(key)).Select(e => e.Load()).ToList();

        /// <summary>The asset with that key, or a blank placeholder of the type named after the key if no file has it.</summary>
        internal static Object Get(string key, Type type) =>
            _entries.FirstOrDefault(e => e.Key == key)?.Load() ?? Placeholder(key, type);

        internal static Object Placeholder(string key, Type type)
        {
            string id = type.FullName + "|" + key;
            if (!_placeholders.TryGetValue(id, out var placeholder))
                _placeholders[id] = placeholder = Serializer.Placeholder(type, Path.GetFileNameWithoutExtension(key), null, 1);
            return placeholder;
        }

        private static Type ResolveType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? throw new InvalidDataException($"Asset type '{name}' was not found");

        private sealed class Entry
        {
            private readonly string _path;
            private readonly JObject _json;

            internal Entry(string path)
            {
                _path = path;
                _json = JObject.Parse(File.ReadAllText(path));
                Key = (string)_json["key"];
                Labels = _json["labels"]?.ToObject<string[]>() ?? new string[0];
            }

            internal string Key { get; }

            internal string[] Labels { get; }

            internal Object Asset { get; private set; }

            // The asset is kept before its fields are read, so assets that refer to each other load once.
            internal Object Load()
            {
                if (!ReferenceEquals(Asset, null))
                    return Asset;
                var type = ResolveType((string)_json["type"]);
                if (type == typeof(GameObject))
                    return LoadPrefab();
                Asset = typeof(ScriptableObject).IsAssignableFrom(type)
                    ? ScriptableObject.CreateInstance(type)
                    : (Object)Serializer.New(type);
                Asset.name = (string)_json["name"] ?? Path.GetFileNameWithoutExtension(Key ?? _path);
                var fields = _json["fields"] as JObject;
                if (fields != null)
                    using (var reader = fields.CreateReader())
                        AssetFile.Fields.Populate(reader, Asset);
                Serializer.Fill(Asset, null, 0, fields?.Properties().Select(p => p.Name).ToList());
                return Asset;
            }

            /// <summary>
            /// A prefab: the root and its "children" (each with a "name") hold "components", each a "type" with its "fields";
            /// "tag", "layer" (a name), "active" and "position" (local, x y z) are optional. A field holding "./a/b" refers to the object at
            /// that path below the root ("./" is the root), or to its component of the field's type.
            /// </summary>
            private Object LoadPrefab()
            {
                var root = GameObject.Asset((string)_json["name"] ?? Path.GetFileNameWithoutExtension(Key ?? _path));
                Asset = root;
                var parts = new List<KeyValuePair<Component, JObject>>();
                Build(root, _json, parts);
                var outer = _prefabRoot;
                _prefabRoot = root;
                try
                {
                    foreach (var part in parts)
                    {
                        if (part.Value != null)
                            using (var reader = part.Value.CreateReader())
                                AssetFile.Fields.Populate(reader, part.Key);
                        Serializer.Fill(part.Key, part.Key.gameObject, 0, part.Value?.Properties().Select(p => p.Name).ToList());
                    }
                }
                finally
                {
                    _prefabRoot = outer;
                }
                return root;
            }

            private static void Build(GameObject go, JObject json, List<KeyValuePair<Component, JObject>> parts)
            {
                go.tag = (string)json["tag"] ?? go.tag;
                go.layer = json["layer"] != null ? LayerMask.NameToLayer((string)json["layer"]) : go.layer;
                go._activeSelf = (bool?)json["active"] ?? true;
                if (json["position"] is JArray position)
                    go.transform.localPosition = new Vector3((float)position[0], (float)position[1], (float)position[2]);
                foreach (var component in json["components"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
                    parts.Add(new KeyValuePair<Component, JObject>(go.AddComponent(ResolveType((string)component["type"])),
                        component["fields"] as JObject));
                foreach (var child in json["children"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
                {
                    var childObject = GameObject.Asset((string)child["name"]);
                    childObject.transform.SetParent(go.transform, false);
                    Build(childObject, child, parts);
                }
            }
        }

        private sealed class ReferenceConverter : JsonConverter
        {
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var key = (string)reader.Value;
                if (key == null || _prefabRoot == null || !key.StartsWith("./"))
                    return key == null ? null : Get(key, objectType);
                var target = _prefabRoot.transform;
                foreach (var name in key.Substring(2).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                    target = target._children.FirstOrDefault(child => child.name == name)
                             ?? throw new InvalidDataException($"Prefab '{_prefabRoot.name}' has nothing at '{key}'");
                return objectType == typeof(GameObject) ? target.gameObject : (object)target.gameObject.FindComponent(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                throw new NotSupportedException();
        }
    }
}
