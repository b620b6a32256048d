/*
 * Claims positions between the surface and the sea height. A non-empty blockTypes list replaces
 * the single blockType with a random pick for each block.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Sets all blocks above surface noise upto the seaLevel to blockType
public class WaterLayerHandler : BlockLayerHandler
{
    public BlockType blockType = BlockType.Water;

    public List<BlockType> blockTypes;

    private System.Random random;

    protected override bool TryHandling(ChunkData chunkData, int x, int y, int z, int surfaceHeightNoise, Vector2Int mapSeedOffset)
    {
        // The Random is created lazily on the first call.
        if (random == null) random = new System.Random();

        int seaHeightLevel = WorldDataHelper.seaHeight;
        // Water spans from one above the surface up to the sea height, inclusive: a surface of 5
        // and a sea height of 10 give y 6 to 10. A sea height of 0 disables water entirely.
        if (y > surfaceHeightNoise && seaHeightLevel != 0 && y <= seaHeightLevel)
        {
            Vector3Int pos = new Vector3Int(x, y, z);

            if (blockTypes != null && blockTypes.Any())
            {
                // Set random blocktype from list
                Chunk.SetBlock(chunkData, pos, GetRandomBlockType());
            }
            else
            {
                Chunk.SetBlock(chunkData, pos, blockType);
            }

            return true;
        }
        return false;
    }

    BlockType GetRandomBlockType()
    {
        return blockTypes[random.Next(0, blockTypes.Count)];
    }
}
