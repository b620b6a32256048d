// Stand-in for UnityEngine.SceneManagement.Scene (engine value type): a handle to a loaded scene.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        public string name => SceneManager.NameOf(handle);

        public int buildIndex => SceneManager.BuildIndexOf(handle);

        /// <summary>True while the scene is loaded.</summary>
        public bool IsValid() => SceneManager.IsLoaded(handle);

        public GameObject[] GetRootGameObjects()
        {
            int scene = handle;
            // This also answers for a scene that is not loaded, where Unity throws an
            // ArgumentException.
            return GameObject.All.Where(go => go._scene == scene && !go._destroyed && go.transform._parent == null).ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.handle == rhs.handle;

        public static bool operator !=(Scene lhs, Scene rhs) => lhs.handle != rhs.handle;

        public override bool Equals(object other) => other is Scene scene && scene.handle == handle;

        public override int GetHashCode() => handle;
    }
}
