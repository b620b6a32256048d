// Stand-in for UnityEngine.Object (engine base object): names, ids, "destroyed equals null", clone, destroy, find.
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static int _lastId;
        // Assigned on first use, so objects made without a constructor (as the engine makes some assets) get one too.
        private int _instanceId;
        private string _name;
        internal bool _destroyed;

        public string name
        {
            get => this is Component component ? component.gameObject.name : _name ?? "";
            set
            {
                if (this is Component component)
                    component.gameObject._name = value;
                else
                    _name = value;
            }
        }

        /// <summary>
        /// The flags are only stored here; Unity reads them to hide objects and to keep them out of
        /// saving and unloading.
        /// </summary>
        public HideFlags hideFlags { get; set; }

        public override int GetHashCode()
        {
            if (_instanceId == 0)
                _instanceId = Interlocked.Increment(ref _lastId);
            return _instanceId;
        }

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o._destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = IsAlive(x), yAlive = IsAlive(y);
            return xAlive && yAlive ? ReferenceEquals(x, y) : xAlive == yAlive;
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        public static T Instantiate<T>(T original) where T : Object
        {
            var source = SourceObject(original);
            return Clone(original, null, false, source.transform.position, source.transform.rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = SourceObject(original).transform;
            return worldPositionStays
                ? Clone(original, parent, true, source.position, source.rotation)
                : Clone(original, parent, false, source.localPosition, source.localRotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent)
            where T : Object => Clone(original, parent, true, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
                _pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj))
                return;
            switch (obj)
            {
                case GameObject go:
                    go.DestroyTree();
                    break;
                // Destroying a Transform does nothing and reports nothing here; Unity also keeps
                // the Transform but logs an error.
                case Transform _:
                    break;
                case Component component:
                    component.gameObject.RemoveComponent(component);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsAlive(go))
                go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyHandle);
        }

        public static T FindObjectOfType<T>() where T : Object => FindLoaded<T>().FirstOrDefault();

        /// <summary>The components of the type on active objects of the loaded scenes, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object => FindLoaded<T>().ToArray();

        /// <summary>Runs the destroys that are due, as the end of a frame does.</summary>
        internal static void ProcessDestroys()
        {
            while (true)
            {
                var due = _pendingDestroys.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0)
                    return;
                _pendingDestroys.RemoveAll(p => p.Value <= Time.time);
                foreach (var pending in due)
                    DestroyImmediate(pending.Key);
            }
        }

        internal static void ResetDestroys() => _pendingDestroys.Clear();

        private static IEnumerable<T> FindLoaded<T>() where T : Object =>
            GameObject.All.Where(go => go.Findable).SelectMany(go => go.Components.OfType<T>());

        /// <summary>
        /// Only GameObjects and components can be cloned in this stub, because any other Object,
        /// such as a Material, fails this cast with an InvalidCastException; Unity copies such
        /// objects.
        /// </summary>
        private static GameObject SourceObject(Object original) =>
            original as GameObject ?? ((Component)original).gameObject;

        private static T Clone<T>(T original, Transform parent, bool worldSpace, Vector3 position, Quaternion rotation)
            where T : Object
        {
            var source = SourceObject(original);
            var map = new Dictionary<Object, Object>();
            var clone = source.CloneTree(map);
            clone._name = source.name + "(Clone)";
            clone.Place(parent, worldSpace, position, rotation);
            return (T)map[original];
        }
    }
}
