using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns noise into a surface height per block column and lets the layer handler chain fill the
/// column's blocks. The additional handlers (flora) run later, once the chunk has a renderer.
/// </summary>
public class BiomeGenerator : MonoBehaviour
{
    public NoiseSettings biomeNoiseSettings;
    public DomainWarping domainWarping;
    public BlockLayerHandler startLayerHandler;
    public List<BlockLayerHandler> additionalLayerHandlers = new List<BlockLayerHandler>();

    public void ProcessChunkColumn(ChunkData chunkData, int x, int z, Vector2Int mapSeedOffset)
    {
        biomeNoiseSettings.worldOffset = mapSeedOffset;
        var noise = domainWarping.GenerateDomainNoise(chunkData.worldPosition.x + x, chunkData.worldPosition.z + z, biomeNoiseSettings);
        var surfaceHeight = Mathf.Min(Mathf.FloorToInt(noise * chunkData.chunkHeight), chunkData.chunkHeight - 1);

        for (var y = chunkData.worldPosition.y; y < chunkData.worldPosition.y + chunkData.chunkHeight; y++)
        {
            startLayerHandler.Handle(chunkData, x, y, z, surfaceHeight, mapSeedOffset);
        }
    }
}
