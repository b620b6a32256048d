/*
 * Temperature range with both bounds limited to 0–1, tied to a biome generator.
 */
using System;
using RensaTro;
using UnityEngine;

[Serializable]
public struct BiomeData
{
    [Range(0f, 1f)] public float temperatureStartThreshold;

    [Range(0f, 1f)] public float temperatureEndThreshold;

    public BiomeGenerator biomeTerrainGenerator;
}
