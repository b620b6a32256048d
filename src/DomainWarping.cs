using UnityEngine;

/// <summary>
/// Octave Perlin noise in 0 to 1, sampled at a position shifted by two more noise lookups so the
/// shapes bend instead of following the noise grid.
/// </summary>
public class DomainWarping : MonoBehaviour
{
    // The second warp lookup is taken this far away, so x and z are shifted by different amounts.
    private const float WarpSeparation = 1000f;

    public float amplitude = 20f;

    public float GenerateDomainNoise(int x, int z, NoiseSettings noiseSettings)
    {
        var warpX = OctavePerlin(x, z, noiseSettings) * amplitude;
        var warpZ = OctavePerlin(x + WarpSeparation, z + WarpSeparation, noiseSettings) * amplitude;
        return OctavePerlin(x + warpX, z + warpZ, noiseSettings);
    }

    private static float OctavePerlin(float x, float z, NoiseSettings settings)
    {
        x = (x + settings.offset.x + settings.worldOffset.x) * settings.noiseZoom;
        z = (z + settings.offset.y + settings.worldOffset.y) * settings.noiseZoom;

        float total = 0, frequency = 1, amplitudeOfOctave = 1, amplitudeSum = 0;
        for (var octave = 0; octave < settings.octaves; octave++)
        {
            total += Mathf.PerlinNoise(x * frequency, z * frequency) * amplitudeOfOctave;
            amplitudeSum += amplitudeOfOctave;
            amplitudeOfOctave *= settings.persistance;
            frequency *= 2;
        }

        return total / amplitudeSum;
    }
}
