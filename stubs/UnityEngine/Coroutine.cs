// Stand-in for UnityEngine.Coroutine (a running coroutine): steps its enumerator when the frame loop reaches what it waits for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        private readonly MonoBehaviour _owner;
        private readonly IEnumerator _routine;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private int _frame;
        private float _until;
        internal bool _done;

        private Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
            _stack.Push(routine);
        }

        /// <summary>Starts a coroutine and runs it at once up to its first yield.</summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            _running.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>Stops the owner's coroutines that run the given enumerator, or all of them for null.</summary>
        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var coroutine in _running)
                if (ReferenceEquals(coroutine._owner, owner) && (routine == null || coroutine._routine == routine))
                    coroutine._done = true;
        }

        /// <summary>Resumes the coroutines whose wait is over: the end-of-frame ones, or all the others.</summary>
        internal static void RunPhase(bool endOfFrame)
        {
            foreach (var coroutine in _running.ToArray())
            {
                if (coroutine._done || coroutine._wait is WaitForEndOfFrame != endOfFrame)
                    continue;
                if (coroutine._owner._destroyed || !coroutine._owner.gameObject.Live)
                    coroutine._done = true;
                else if (coroutine.Ready)
                    coroutine.Step();
            }
            _running.RemoveAll(c => c._done);
        }

        internal static void ResetAll() => _running.Clear();

        private bool Ready
        {
            get
            {
                switch (_wait)
                {
                    case WaitForEndOfFrame _:
                        return true;
                    case WaitForSeconds _:
                        return Time.time >= _until;
                    case AsyncOperation operation:
                        return operation.isDone;
                    case Coroutine coroutine:
                        return coroutine._done;
                    default:
                        return Time.frameCount >= _frame;
                }
            }
        }

        private void Step()
        {
            while (!_done)
            {
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    _done = true;
                    Debug.LogException(e);
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    _done = _stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = top.Current;
                _frame = Time.frameCount + 1;
                if (_wait is WaitForSeconds seconds)
                    _until = Time.time + seconds._seconds;
                return;
            }
        }
    }
}
