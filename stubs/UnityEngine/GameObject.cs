// Stand-in for UnityEngine.GameObject (engine scene object): components, hierarchy activity, scenes, lookups.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every GameObject not yet destroyed, in creation order.</summary>
        internal static readonly List<GameObject> All = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();
        internal int _scene;
        internal bool _activeSelf = true;
        internal bool _dying;

        /// <summary>Non-zero on a stand-in placeholder: the fill level of the components it adds when asked for them.</summary>
        internal int _placeholder;

        public GameObject(string name) : this(name, SceneManager.NewObjectScene(), typeof(Transform))
        {
        }

        public GameObject(string name, params Type[] components)
            : this(name, SceneManager.NewObjectScene(),
                components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform))
        {
            foreach (var type in components)
                AddComponent(type);
        }

        private GameObject(string name, int scene, Type transformType)
        {
            this.name = name;
            _scene = scene;
            var t = (Transform)Activator.CreateInstance(transformType, true);
            t._gameObject = this;
            Components.Add(t);
            All.Add(this);
        }

        public Transform transform => (Transform)Components[0];

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public Scene scene => new Scene(_scene);

        /// <summary>Active, not being destroyed, in a loaded scene that has finished building: its scripts run.</summary>
        internal bool Live => !_dying && activeInHierarchy && SceneManager.IsAwake(_scene);

        internal bool Findable => !_dying && activeInHierarchy && SceneManager.IsLoaded(_scene);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            bool wasLive = Live;
            _activeSelf = value;
            if (Live != wasLive)
                RefreshTree();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (!required.m_Type0.IsAbstract && FindComponent(required.m_Type0) == null)
                    AddComponent(required.m_Type0);
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(transform))
                    ((Transform)Activator.CreateInstance(componentType, true)).TakeOver(transform);
                return transform;
            }
            var component = AddRaw(componentType);
            Serializer.Fill(component, this, _placeholder > 0 ? _placeholder : Serializer.MaxPlaceholderLevel, null);
            (component as MonoBehaviour)?.SyncLifecycle();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in Components)
                if (component is T found)
                    return found;
            // On a placeholder a missing component is added blank and returned, where Unity's
            // GetComponent gives null.
            bool addBlank = _placeholder > 0 && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract;
            return addBlank ? (T)(object)AddComponent(typeof(T)) : default;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        // A placeholder with none below it answers with a blank one of its own, as GetComponent does.
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : _placeholder > 0 ? GetComponent<T>() : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            CollectComponents(found, includeInactive);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t._parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                foreach (var component in t.gameObject.Components)
                    if (component is T found)
                        return found;
            }
            return default;
        }

        /// <summary>
        /// Unlike Unity, which adds a mesh filter, a mesh renderer and a collider, this stub gives
        /// a bare object with only a Transform, named after the type.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());

        /// <summary>Finds an active object by name, or by a path of names ("a/b/c") ending at it.</summary>
        public static GameObject Find(string name)
        {
            var path = name.Trim('/').Split('/');
            foreach (var go in All)
            {
                if (!go.Findable || go.name != path[path.Length - 1])
                    continue;
                var t = go.transform;
                int i = path.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t._parent;
                    if (t == null || t.name != path[i])
                        break;
                }
                if (i < 0 && (!name.StartsWith("/") || t._parent == null))
                    return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => All.FirstOrDefault(go => go.Findable && go.tag == tag);

        internal Component FindComponent(Type type) => Components.FirstOrDefault(type.IsInstanceOfType);

        internal Component AddRaw(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            Components.Add(component);
            if (component is MonoBehaviour behaviour)
                MonoBehaviour.All.Add(behaviour);
            return component;
        }

        /// <summary>Brings every script of this object and its children in line with whether it is live.</summary>
        internal void RefreshTree()
        {
            foreach (var component in Components.ToArray())
                (component as MonoBehaviour)?.SyncLifecycle();
            foreach (var child in transform._children.ToArray())
                child.gameObject.RefreshTree();
        }

        internal void MoveToScene(int scene)
        {
            bool wasLive = Live;
            SetScene(scene);
            if (Live != wasLive)
                RefreshTree();
        }

        internal void SetScene(int scene)
        {
            _scene = scene;
            foreach (var child in transform._children)
                child.gameObject.SetScene(scene);
        }

        internal void DestroyTree()
        {
            if (_dying)
                return;
            var tree = new List<GameObject>();
            CollectTree(tree);
            tree.ForEach(go => go._dying = true);
            var behaviours = tree.SelectMany(go => go.Components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours)
                behaviour.DisableForDestroy();
            foreach (var behaviour in behaviours)
                behaviour.ReleaseForDestroy();
            foreach (var go in tree)
            {
                go.Components.ForEach(c => c._destroyed = true);
                go._destroyed = true;
            }
            transform._parent?._children.Remove(transform);
        }

        internal void RemoveComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                behaviour.DisableForDestroy();
                behaviour.ReleaseForDestroy();
            }
            component._destroyed = true;
            Components.Remove(component);
        }

        /// <summary>Copies this object and its children, outside any scene and not yet live.</summary>
        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copies = new List<KeyValuePair<Component, Component>>();
            var root = CloneNode(null, map, copies);
            foreach (var pair in copies)
                Serializer.CopyFields(pair.Key, pair.Value, map);
            return root;
        }

        /// <summary>Puts a fresh clone into the scene of its parent (or the active one), then wakes it.</summary>
        internal void Place(Transform parent, bool worldSpace, Vector3 position, Quaternion rotation)
        {
            SetScene(parent != null ? parent.gameObject._scene : SceneManager.NewObjectScene());
            if (parent != null)
                transform.Attach(parent);
            if (worldSpace)
            {
                transform.position = position;
                transform.rotation = rotation;
            }
            else
            {
                transform.localPosition = position;
                transform.localRotation = rotation;
            }
            RefreshTree();
        }

        /// <summary>A GameObject outside every scene, as a prefab asset is.</summary>
        internal static GameObject Asset(string name) => new GameObject(name, 0, typeof(Transform));

        private GameObject CloneNode(Transform parent, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> copies)
        {
            var clone = new GameObject(name, 0, transform.GetType())
            {
                _activeSelf = _activeSelf,
                tag = tag,
                layer = layer,
                _placeholder = _placeholder
            };
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.CopyLocal(transform);
            copies.Add(new KeyValuePair<Component, Component>(transform, clone.transform));
            if (parent != null)
                clone.transform.Attach(parent);
            foreach (var component in Components.Skip(1))
            {
                var copy = clone.AddRaw(component.GetType());
                if (component is Behaviour behaviour)
                    ((Behaviour)copy)._enabled = behaviour._enabled;
                map[component] = copy;
                copies.Add(new KeyValuePair<Component, Component>(component, copy));
            }
            foreach (var child in transform._children)
                child.gameObject.CloneNode(clone.transform, map, copies);
            return clone;
        }

        private void CollectTree(List<GameObject> tree)
        {
            tree.Add(this);
            foreach (var child in transform._children)
                child.gameObject.CollectTree(tree);
        }

        private void CollectComponents<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            found.AddRange(Components.OfType<T>());
            foreach (var child in transform._children)
                child.gameObject.CollectComponents(found, includeInactive);
        }
    }
}
