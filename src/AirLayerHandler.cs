/*
 * Fills each position above the column's surface height with air and claims it; positions at or
 * below the surface pass to the next layer.
 */
using UnityEngine;

// Sets all blocks above surface noise to air
public class AirLayerHandler : BlockLayerHandler
{
    protected override bool TryHandling(ChunkData chunkData, int x, int y, int z, int surfaceHeightNoise, Vector2Int mapSeedOffset)
    {
        if (y > surfaceHeightNoise)
        {
            Vector3Int pos = new Vector3Int(x, y, z);
            Chunk.SetBlock(chunkData, pos, BlockType.Air);
            return true;
        }
        return false;
    }
}
