// Stand-in for UnityEngine.MonoBehaviour (script base): Awake/OnEnable/Start/Update/LateUpdate/OnGUI/OnDisable/OnDestroy and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Every MonoBehaviour not yet destroyed, in creation order.</summary>
        internal static readonly List<MonoBehaviour> All = new List<MonoBehaviour>();

        private const int AwakeMessage = 0, OnEnableMessage = 1, StartMessage = 2, UpdateMessage = 3,
            LateUpdateMessage = 4, OnDisableMessage = 5, OnDestroyMessage = 6, OnGuiMessage = 7;

        /// <summary>
        /// Only these eight messages are ever sent here; Unity also sends others, such as
        /// FixedUpdate and the collision and trigger messages.
        /// </summary>
        private static readonly string[] MessageNames =
            { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy", "OnGUI" };
        private static readonly Dictionary<Type, MethodInfo[]> _messages = new Dictionary<Type, MethodInfo[]>();
        private static readonly List<MonoBehaviour> _pendingStarts = new List<MonoBehaviour>();

        private bool _awoken, _enabledState, _started, _startQueued, _released;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine._done = true;
        }

        public void StopCoroutine(IEnumerator routine) => Coroutine.Stop(this, routine);

        public void StopAllCoroutines() => Coroutine.Stop(this, null);

        public static void print(object message) => Debug.Log(message);

        /// <summary>Runs Awake, OnEnable or OnDisable as this script's state calls for: awake once live, enabled while live and enabled.</summary>
        internal void SyncLifecycle()
        {
            if (_destroyed || _released)
                return;
            if (!_awoken && gameObject.Live)
            {
                _awoken = true;
                Call(AwakeMessage);
                if (_destroyed || _released)
                    return;
            }
            bool live = gameObject.Live;
            if (live && _enabled && !_enabledState)
            {
                _enabledState = true;
                Call(OnEnableMessage);
                if (!_started && !_startQueued)
                {
                    _startQueued = true;
                    _pendingStarts.Add(this);
                }
            }
            else if (!(live && _enabled) && _enabledState)
            {
                _enabledState = false;
                Call(OnDisableMessage);
            }
            if (!live)
                StopAllCoroutines();
        }

        internal void DisableForDestroy()
        {
            if (_enabledState)
            {
                _enabledState = false;
                Call(OnDisableMessage);
            }
            StopAllCoroutines();
        }

        internal void ReleaseForDestroy()
        {
            if (_released)
                return;
            _released = true;
            if (_awoken)
                Call(OnDestroyMessage);
        }

        internal static void RunStarts()
        {
            while (_pendingStarts.Count > 0)
            {
                var batch = _pendingStarts.ToArray();
                _pendingStarts.Clear();
                foreach (var behaviour in batch)
                {
                    behaviour._startQueued = false;
                    if (behaviour._destroyed || behaviour._started || !behaviour._enabledState)
                        continue;
                    behaviour._started = true;
                    behaviour.Call(StartMessage);
                }
            }
        }

        internal static void RunUpdates() => RunFrameMessage(UpdateMessage);

        internal static void RunLateUpdates() => RunFrameMessage(LateUpdateMessage);

        /// <summary>Once a frame, after LateUpdate: each script's OnGUI draws its immediate-mode GUI (see GUI).</summary>
        internal static void RunGuis()
        {
            GUI.BeginFrame();
            RunFrameMessage(OnGuiMessage);
            GUI.EndFrame();
        }

        internal static void ResetAll()
        {
            All.Clear();
            _pendingStarts.Clear();
        }

        /// <summary>Sends a per-frame message to every started, enabled, live script that defines it.</summary>
        private static void RunFrameMessage(int message)
        {
            foreach (var behaviour in All.ToArray())
                if (behaviour._started && behaviour._enabledState && !behaviour._destroyed &&
                    Messages(behaviour.GetType())[message] != null && behaviour.gameObject.Live)
                {
                    GUI._drawing = behaviour.gameObject;
                    behaviour.Call(message);
                }
        }

        private void Call(int message)
        {
            var method = Messages(GetType())[message];
            if (method == null)
                return;
            try
            {
                // The return value is dropped, so a Start declared as IEnumerator only builds its
                // iterator and its body never runs; Unity runs such a Start as a coroutine.
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>The engine messages a script type defines (private or public, on it or a base), looked up once.</summary>
        private static MethodInfo[] Messages(Type type)
        {
            if (_messages.TryGetValue(type, out var methods))
                return methods;
            methods = new MethodInfo[MessageNames.Length];
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                       BindingFlags.DeclaredOnly;
            for (int i = 0; i < methods.Length; i++)
                for (var t = type; t != typeof(MonoBehaviour) && methods[i] == null; t = t.BaseType)
                    methods[i] = t.GetMethod(MessageNames[i], flags, null, Type.EmptyTypes, null);
            return _messages[type] = methods;
        }
    }
}
