using UnityEngine;

/// <summary>
/// Octave noise parameters; worldOffset is the map seed offset, set by the user before sampling.
/// </summary>
public class NoiseSettings : ScriptableObject
{
    public float noiseZoom = 0.01f;
    public int octaves = 3;
    public float persistance = 0.5f;
    public Vector2Int offset;
    public Vector2Int worldOffset;
}
