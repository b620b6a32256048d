// Stand-in only (no engine counterpart): what the host program (and tests) call to play the engine's part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Resets the engine: every object, scene, coroutine and the clock. The data folder (created if missing) becomes
        /// Application.persistentDataPath and holds PlayerPrefs; Resources and Addressables read the assets folder.
        /// </summary>
        public static void Start(string dataFolder, string assetsFolder)
        {
            foreach (var go in GameObject.All)
            {
                go._destroyed = true;
                go.Components.ForEach(c => c._destroyed = true);
            }
            GameObject.All.Clear();
            MonoBehaviour.ResetAll();
            Coroutine.ResetAll();
            Object.ResetDestroys();
            SceneManager.ResetAll();
            Time.Reset();
            QuitRequested = false;
            PointerOver = null;
            Cursor._texture = null;
            Application.ResetLogListeners();
            Application.persistentDataPath = Directory.CreateDirectory(dataFolder).FullName;
            Application.dataPath = Path.Combine(Application.persistentDataPath, "Game_Data");
            PlayerPrefs.Load(Application.persistentDataPath);
            AssetFile.Index(assetsFolder);
            Resources.Reset(assetsFolder);
        }

        /// <summary>
        /// Gives the ground that rays hit, as the terrain's colliders would: the surface height of each column (x, z), or
        /// null where there is none (the plane y = 0 there), and the highest it gets.
        /// </summary>
        public static void SetTerrain(Func<int, int, float?> surface, float highest)
        {
            Physics._surface = surface;
            Physics._highest = highest;
        }

        /// <summary>Marks a serialized field that the scene leaves empty: it stays null, with no placeholder.</summary>
        public static void KeepEmpty(Object target, string field) =>
            Serializer._empty.GetValue(target, _ => new HashSet<string>()).Add(field);

        /// <summary>Registers the builder of the next build index: it creates the scene's objects when the scene loads.</summary>
        public static void AddScene(string name, Action build) => SceneManager.AddBuilder(name, build);

        /// <summary>
        /// One frame: the destroys the host's input asked for (as the end of the frame it came in would have run them),
        /// due scene loads, pending Starts, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, due destroys,
        /// then the clock moves on by 1/60 s (scaled by Time.timeScale).
        /// </summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            Object.ProcessDestroys();
            SceneManager.ProcessLoads();
            MonoBehaviour.RunStarts();
            MonoBehaviour.RunUpdates();
            Coroutine.RunPhase(false);
            MonoBehaviour.RunLateUpdates();
            MonoBehaviour.RunGuis();
            Coroutine.RunPhase(true);
            Object.ProcessDestroys();
            GameObject.All.RemoveAll(go => go._destroyed);
            MonoBehaviour.All.RemoveAll(behaviour => behaviour._destroyed);
            Time.Advance();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
                RunFrame();
        }

        /// <summary>
        /// Types text into the immediate-mode text field that the object's scripts drew in the last frame: their next
        /// GUI.TextField returns it after its text. False when they drew none.
        /// </summary>
        public static bool TypeIntoGui(GameObject target, string text) => GUI.Type(target, text);

        /// <summary>The texts the object's scripts drew with the immediate-mode GUI in the last frame (a text field's in [ ]).</summary>
        public static IEnumerable<string> GuiTexts(GameObject target) => GUI.Drawn(target);

        /// <summary>
        /// The UI object the pointer is over (null: the world), as the event system's raycast would find it; the cursor image
        /// set last.
        /// </summary>
        public static GameObject PointerOver
        {
            get => EventSystems.EventSystem._pointerOver;
            set => EventSystems.EventSystem._pointerOver = value;
        }

        public static Texture2D CursorTexture => Cursor._texture;

        /// <summary>The top-level objects of the loaded scenes and of DontDestroyOnLoad, in creation order.</summary>
        public static IEnumerable<GameObject> RootObjects() =>
            GameObject.All.Where(go => !go._destroyed && go.transform._parent == null && SceneManager.IsLoaded(go._scene)).ToList();
    }
}
