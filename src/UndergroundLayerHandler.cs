/*
 * Only positions strictly below the surface height are claimed; the surface block itself and
 * everything above it pass down the chain.
 */
using UnityEngine;

// Sets all blocks below surface noise to the undergroundBlockType
public class UndergroundLayerHandler : BlockLayerHandler
{
    public BlockType undergroundBlockType;
    protected override bool TryHandling(ChunkData chunkData, int x, int y, int z, int surfaceHeightNoise, Vector2Int mapSeedOffset)
    {
        if (y < surfaceHeightNoise)
        {
            Vector3Int pos = new Vector3Int(x, y, z);
            Chunk.SetBlock(chunkData, pos, undergroundBlockType);
            return true;
        }
        return false;
    }
}
