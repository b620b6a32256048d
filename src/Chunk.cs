/*
 * Reads and writes one chunk's flat block array and height map by chunk-local position, converting
 * world positions first where needed; setting a height also marks that column's new surface block
 * Modified.
 */
using UnityEngine;

/// <summary>
/// Block and height access on a ChunkData. Positions are chunk-local unless the name says world.
/// </summary>
public static class Chunk
{
    public static void SetBlock(ChunkData chunkData, Vector3Int localPosition, BlockType block)
    {
        chunkData.blocks[GetIndex(chunkData, localPosition)] = block;
    }

    public static BlockType GetBlockFromChunkCoordinates(ChunkData chunkData, Vector3Int localPosition)
    {
        return chunkData.blocks[GetIndex(chunkData, localPosition)];
    }

    public static Vector3Int GetBlockInChunkCoordinates(ChunkData chunkData, Vector3Int worldBlockPosition)
    {
        // Plain subtraction with no clamping, so a world position outside this chunk gives
        // negative or too-large local coordinates.
        return new Vector3Int(worldBlockPosition.x - chunkData.worldPosition.x, worldBlockPosition.y - chunkData.worldPosition.y,
            worldBlockPosition.z - chunkData.worldPosition.z);
    }

    public static int GetHeightForChunkPosition(ChunkData chunkData, int x, int z)
    {
        return chunkData.heightMap[x, z];
    }

    /// <summary>
    /// Terraforming: the new surface block is marked Modified.
    /// </summary>
    public static void SetHeightForChunkPosition(ChunkData chunkData, int x, int z, int y)
    {
        chunkData.AssignHeight(x, z, y);
        SetBlock(chunkData, new Vector3Int(x, y, z), BlockType.Modified);
    }

    private static int GetIndex(ChunkData chunkData, Vector3Int localPosition)
    {
        // x varies fastest, then y, then z: with chunkSize 16 and chunkHeight 100, (1, 2, 3) gives
        // 1 + 16 * (2 + 100 * 3) = 4833. x and z must stay below chunkSize and y below
        // chunkHeight, or the index reaches another block or falls outside the array.
        return localPosition.x + chunkData.chunkSize * (localPosition.y + chunkData.chunkHeight * localPosition.z);
    }
}
