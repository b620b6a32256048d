// Stand-in for UnityEngine.SceneManagement.SceneManager: scenes are made by the host's builders and load at the start of a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, Action>> _builders = new List<KeyValuePair<string, Action>>();
        private static readonly List<int> _loaded = new List<int>();
        private static readonly Dictionary<int, int> _buildIndex = new Dictionary<int, int>();
        private static readonly List<Tuple<int, LoadSceneMode, AsyncOperation>> _pending =
            new List<Tuple<int, LoadSceneMode, AsyncOperation>>();
        private static int _lastHandle, _active, _building;

        internal static int DontDestroyHandle { get; private set; }

        public static int sceneCount => _loaded.Count;

        public static Scene GetActiveScene() => new Scene(_active);

        public static Scene GetSceneAt(int index) => new Scene(_loaded[index]);

        public static Scene GetSceneByBuildIndex(int buildIndex) =>
            new Scene(_loaded.FirstOrDefault(handle => _buildIndex[handle] == buildIndex));

        public static bool SetActiveScene(Scene scene)
        {
            if (!_loaded.Contains(scene.handle))
                return false;
            _active = scene.handle;
            return true;
        }

        public static void LoadScene(int sceneBuildIndex) => Queue(sceneBuildIndex, LoadSceneMode.Single);

        /// <summary>
        /// An index with no builder is still queued and later loads as an empty scene, where Unity
        /// logs an error and returns null.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Queue(sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = _builders.FindIndex(builder => builder.Key == sceneName);
            if (index >= 0)
                return Queue(index, mode);
            Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
            return null;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) =>
            UnloadSceneAsync(new Scene(_loaded.FirstOrDefault(handle => NameOf(handle) == sceneName)));

        /// <summary>Takes the scene out of the loaded ones at once; its objects are destroyed at the end of the frame.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unlike Unity, which refuses to unload the last loaded scene, this empties the list
            // and leaves handle 0 active, so the next new object makes an untitled scene.
            if (!_loaded.Remove(scene.handle))
                return null;
            if (_active == scene.handle)
                _active = _loaded.FirstOrDefault();
            foreach (var root in scene.GetRootGameObjects())
                Object.Destroy(root);
            return new AsyncOperation { _done = true };
        }

        internal static void AddBuilder(string name, Action build) => _builders.Add(new KeyValuePair<string, Action>(name, build));

        internal static string NameOf(int handle)
        {
            if (handle == DontDestroyHandle)
                return "DontDestroyOnLoad";
            int index = BuildIndexOf(handle);
            return index >= 0 && index < _builders.Count ? _builders[index].Key : "";
        }

        internal static int BuildIndexOf(int handle) => _buildIndex.TryGetValue(handle, out var index) ? index : -1;

        internal static bool IsLoaded(int handle) => handle != 0 && (handle == DontDestroyHandle || _loaded.Contains(handle));

        /// <summary>Loaded and not being built: the scripts of its objects run.</summary>
        internal static bool IsAwake(int handle) => handle != _building && IsLoaded(handle);

        /// <summary>The scene a new GameObject joins: the one being built, else the active one (an untitled one if none).</summary>
        internal static int NewObjectScene()
        {
            if (_building != 0)
                return _building;
            if (!_loaded.Contains(_active))
            {
                _active = NewScene(-1);
                _loaded.Add(_active);
            }
            return _active;
        }

        internal static void ProcessLoads()
        {
            var due = _pending.ToArray();
            _pending.Clear();
            foreach (var load in due)
            {
                Load(load.Item1, load.Item2);
                load.Item3._done = true;
            }
        }

        internal static void ResetAll()
        {
            _builders.Clear();
            _loaded.Clear();
            _buildIndex.Clear();
            _pending.Clear();
            _active = _building = 0;
            DontDestroyHandle = NewScene(-1);
        }

        private static AsyncOperation Queue(int buildIndex, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            _pending.Add(Tuple.Create(buildIndex, mode, operation));
            return operation;
        }

        private static int NewScene(int buildIndex)
        {
            _buildIndex[++_lastHandle] = buildIndex;
            return _lastHandle;
        }

        /// <summary>
        /// Makes the scene: its builder runs with the scene as the home of every new object, then its components are
        /// filled, then woken in creation order (Awake, OnEnable).
        /// </summary>
        private static void Load(int buildIndex, LoadSceneMode mode)
        {
            int handle = NewScene(buildIndex);
            if (mode == LoadSceneMode.Single)
            {
                var unloaded = _loaded.ToList();
                _loaded.Clear();
                _loaded.Add(_active = handle);
                foreach (var root in GameObject.All.Where(go => unloaded.Contains(go._scene) && go.transform._parent == null).ToList())
                    Object.DestroyImmediate(root);
            }
            else
            {
                _loaded.Add(handle);
                if (!_loaded.Contains(_active))
                    _active = handle;
            }
            _building = handle;
            try
            {
                if (buildIndex < _builders.Count)
                    _builders[buildIndex].Value();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            foreach (var go in GameObject.All.Where(go => go._scene == handle).ToList())
                foreach (var component in go.Components.ToArray())
                    Serializer.Fill(component, go, 0, null);
            _building = 0;
            foreach (var go in GameObject.All.Where(go => go._scene == handle).ToList())
                foreach (var component in go.Components.ToArray())
                    (component as MonoBehaviour)?.SyncLifecycle();
        }
    }
}
