using System.Linq;
using UnityEngine;

/// <summary>
/// Blocks and surface heights of one chunk, in chunk-local coordinates; worldPosition is the block
/// position of its minimum corner.
/// </summary>
public class ChunkData
{
    public BlockType[] blocks;
    public int[,] heightMap;
    public int chunkSize;
    public int chunkHeight;
    public World worldReference;
    public Vector3Int worldPosition;

    public ChunkData(int chunkSize, int chunkHeight, World world, Vector3Int worldPosition)
    {
        this.chunkSize = chunkSize;
        this.chunkHeight = chunkHeight;
        worldReference = world;
        this.worldPosition = worldPosition;
        blocks = new BlockType[chunkSize * chunkHeight * chunkSize];
        heightMap = new int[chunkSize, chunkSize];
    }

    public int lowestHeight => heightMap.Cast<int>().Min();

    /// <summary>
    /// Columns whose surface is at or above sea height.
    /// </summary>
    public int blocksAboveSeaLevel => heightMap.Cast<int>().Count(height => height >= WorldDataHelper.seaHeight);

    public int GetMaxHeightDifference()
    {
        return heightMap.Cast<int>().Max() - lowestHeight;
    }

    public void AssignHeight(int x, int z, int y)
    {
        heightMap[x, z] = y;
    }
}
