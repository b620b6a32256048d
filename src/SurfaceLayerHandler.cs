/*
 * Claims only the block exactly at the surface height. It gives that block a random type from
 * surfaceBlockTypes and records the height in the chunk's height map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Handles block at surface noise level and assigns height map
public class SurfaceLayerHandler : BlockLayerHandler
{
    public List<BlockType> surfaceBlockTypes;
    public System.Random random;

    private void Awake()
    {
        // Created once per component in Awake and shared by every later call.
        random = new System.Random();
    }
    protected override bool TryHandling(ChunkData chunkData, int x, int y, int z, int surfaceHeightNoise, Vector2Int mapSeedOffset)
    {
        if (y == surfaceHeightNoise)
        {
            Vector3Int pos = new Vector3Int(x, y, z);
            Chunk.SetBlock(chunkData, pos, GetRandomBlockType());
            chunkData.AssignHeight(x, z, y); // Sets height map for surface block
            return true;
        }
        return false;
    }

    BlockType GetRandomBlockType()
    {
        // Next(0, Count) returns 0 to Count-1, so an empty list makes the index throw.
        return surfaceBlockTypes[random.Next(0, surfaceBlockTypes.Count)];
    }
}
