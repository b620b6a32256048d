/*
 * Caches Unity ProfilerMarker instances by name, so each name builds one marker that is reused
 * afterwards. It also offers a single shared stopwatch for quick timing logs, so Start and Stop
 * must be paired and cannot be nested.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Unity.Profiling;
using UnityEngine;



public static class ProfilerMarkerUtils
{
    private static readonly Dictionary<string, ProfilerMarker> ProfilerMarkers = new Dictionary<string, ProfilerMarker>();

    private static readonly Stopwatch Stopwatch = new Stopwatch();

    public static ProfilerMarker Get(string key)
    {
        return ProfilerMarkers.ContainsKey(key) ? ProfilerMarkers[key] : Register(key);
    }

    public static ProfilerMarker Get(string clazz, string method)
    {
        // Joins both parts into one key, so ("Grid", "Build") becomes "Grid::Build".
        return Get($"{clazz}::{method}");
    }

    private static ProfilerMarker Register(string key)
    {
        ProfilerMarker marker = new ProfilerMarker(key);
        if (ProfilerMarkers.ContainsKey(key))
        {
            ProfilerMarkers[key] = marker;
        }
        else
        {
            ProfilerMarkers.Add(key, marker);
        }

        return marker;
    }

    public static void Start()
    {
        Stopwatch.Restart();
    }

    public static void Stop(string origin)
    {
        Stopwatch.Stop();
        // Logs origin and elapsed milliseconds, for example "Load:12ms".
        UnityEngine.Debug.Log($"{origin}:{Stopwatch.ElapsedMilliseconds}ms");
    }
}
