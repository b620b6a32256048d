// Stand-in for LeanTween's own update ("~LeanTween" object): finished tweens call their on-complete callbacks here, a frame
// after they were started, as a tween whose time has passed completes in LeanTween's next update.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class TweenUpdater : MonoBehaviour
{
    private static readonly List<Action> _due = new List<Action>();
    private static TweenUpdater _instance;

    internal static void Later(Action callback)
    {
        if (_instance == null)
        {
            _due.Clear();
            var updater = new GameObject("~LeanTween");
            DontDestroyOnLoad(updater);
            _instance = updater.AddComponent<TweenUpdater>();
        }
        _due.Add(callback);
    }

    private void Update()
    {
        var due = _due.ToArray();
        _due.Clear();
        foreach (var callback in due)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
