/*
 * Static helpers that sit between world coordinates and the chunk dictionaries held in
 * `world.worldData`. Block positions are snapped to chunk origins by floor division. Those origins
 * are the keys of `chunkDictionary` (renderers) and `chunkDataDictionary` (data), so every lookup
 * goes through `ChunkPositionFromBlockCoords` first. On top of that the class builds position
 * lists around the player for streaming, reads and writes column heights and blocks, and chooses
 * chunks and candidate columns for building placement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GPUInstancer;
using UnityEngine;
using Utils;

public static class WorldDataHelper
{
    /// <summary>
    /// Scene picked for the current world; read by `ShipmentStationForScene`.
    /// </summary>
    public static RensaTro.Scenes selectedScene;

    /// <summary>
    /// Water threshold: a column whose height is below this counts as under water, and building
    /// placement rejects it or raises it to this value.
    /// </summary>
    public static int seaHeight = 1;

    /// <summary>
    /// Maps the selected scene to a station key string: Desert gives "bazaar", SnowyPeaks
    /// "gondola", and every other scene falls back to "harbor".
    /// </summary>
    public static string ShipmentStationForScene()
    {
        switch(selectedScene)   
        {
            case RensaTro.Scenes.Desert:
                return "bazaar";
            case RensaTro.Scenes.SnowyPeaks:
                return "gondola";
            case RensaTro.Scenes.Plains:
                return "harbor";
            case RensaTro.Scenes.Islands:
                return "harbor";
            default:
                return "harbor";
        }
    }

    // Math (Local & World Position Conversion)
    public static Vector3Int ChunkPositionFromBlockCoords(World world, Vector3Int worldBlockPosition)
    {
        // Floor division keeps negative coordinates in the right chunk. With chunkSize 16, x = 17
        // gives 16, while x = -1 gives floor(-0.0625) = -1, so -16 and not 0.
        return new Vector3Int
        {
            x = Mathf.FloorToInt((float)worldBlockPosition.x / world.chunkSize) * world.chunkSize,
            y = Mathf.FloorToInt((float)worldBlockPosition.y / world.chunkHeight) * world.chunkHeight,
            z = Mathf.FloorToInt((float)worldBlockPosition.z / world.chunkSize) * world.chunkSize
        };
    }

    internal static List<Vector3Int> GetChunkPositionsAroundPlayer(World world, Vector3Int chunkPosition)
    {
        // The allowed range includes `chunkOffset` padding chunks on each side of the map. The
        // upper bound is also reached inclusively by the `<=` loops below.
        var minimumChunkPosition = -(world.chunkOffset * world.chunkSize);
        var maximumChunkPosition = (world.mapSizeInChunks + world.chunkOffset) * world.chunkSize;

        // Clamps the square of `chunkDrawingRange` chunks around the centre to the padded map.
        // With chunkSize 16, range 2 and centre x 32, the result is minX 0 and maxX 64, which
        // gives columns 0, 16, 32, 48 and 64.
        var minX = Math.Max(chunkPosition.x - (world.chunkDrawingRange * world.chunkSize), minimumChunkPosition);
        var minZ = Math.Max(chunkPosition.z - (world.chunkDrawingRange * world.chunkSize), minimumChunkPosition);

        var maxX = Math.Min(chunkPosition.x + (world.chunkDrawingRange * world.chunkSize), maximumChunkPosition);
        var maxZ = Math.Min(chunkPosition.z + (world.chunkDrawingRange * world.chunkSize), maximumChunkPosition);

        var positions = new List<Vector3Int>();

        for (var x = minX; x <= maxX; x += world.chunkSize)
        {
            for (var z = minZ; z <= maxZ; z += world.chunkSize)
            {
                // Loop values already step by whole chunks from a chunk origin, so this snap
                // normally returns them unchanged.
                var current = ChunkPositionFromBlockCoords(world, new Vector3Int(x, 0, z));
                positions.Add(current);

                if (x < (chunkPosition.x - world.chunkSize) || x > (chunkPosition.x + world.chunkSize) ||
                    z < (chunkPosition.z - world.chunkSize) || z > (chunkPosition.z + world.chunkSize)) continue;

                current = ChunkPositionFromBlockCoords(world, new Vector3Int(x, 0, z));
                positions.Add(current);
            }
        }
        return positions;
    }

    internal static void RegisterFlora(World world, Vector3Int pos, GameObject floraPrefab)
    {
        if (world.worldData.floraDictionary.ContainsKey(pos) == false)
        {
            world.worldData.floraDictionary.Add(pos, floraPrefab);
        }
    }

    internal static void RegisterRoad(World world, GameObject floraPrefab)
    {
        GPUInstancerAPI.AddPrefabInstance(world.prefabManager, floraPrefab.GetComponent<GPUInstancerPrefab>(), true);
    }

    /// <summary>
    /// Same square as the rendering list but one chunk wider and not clamped to the map, so data
    /// exists around every drawn chunk.
    /// </summary>
    internal static List<Vector3Int> GetDataPositionsAroundPlayer(World world, Vector3Int playerPosition)
    {
        var minX = playerPosition.x - (world.chunkDrawingRange + 1) * world.chunkSize;
        var minZ = playerPosition.z - (world.chunkDrawingRange + 1) * world.chunkSize;

        var maxX = playerPosition.x + (world.chunkDrawingRange + 1) * world.chunkSize;
        var maxZ = playerPosition.z + (world.chunkDrawingRange + 1) * world.chunkSize;

        var positions = new List<Vector3Int>();

        for (var x = minX; x <= maxX; x += world.chunkSize)
        {
            for (var z = minZ; z <= maxZ; z += world.chunkSize)
            {
                var current = ChunkPositionFromBlockCoords(world, new Vector3Int(x, 0, z));
                positions.Add(current);

                if (x < (playerPosition.x - world.chunkSize) || x > (playerPosition.x + world.chunkSize) ||
                    z < (playerPosition.z - world.chunkSize) || z > (playerPosition.z + world.chunkSize)) continue;

                // Only for the 3x3 chunks nearest the player, adds layers below y = 0, stepping
                // down one chunk height while y stays at or above playerY - 2*chunkHeight. With
                // chunkHeight 100 and player y 50, only y = -100 passes, since -200 < -150.
                for (var y = -world.chunkHeight;
                     y >= playerPosition.y - world.chunkHeight * 2;
                     y -= world.chunkHeight)
                {
                    current = ChunkPositionFromBlockCoords(world, new Vector3Int(x, y, z));
                    positions.Add(current);
                }
            }

        }
        return positions;
    }

    /// <summary>
    /// Exact-key lookup: the argument must already be a chunk origin. Returns null when no renderer
    /// exists.
    /// </summary>
    internal static ChunkRenderer GetChunk(World worldReference, Vector3Int worldPosition)
    {
        if (worldReference.worldData.chunkDictionary.ContainsKey(worldPosition))
        {
            return worldReference.worldData.chunkDictionary[worldPosition];
        }
        return null;
    }
    
    /// <summary>
    /// Like `GetChunk`, but snaps a block position to its chunk first. `TryGetValue` leaves null
    /// when the chunk is absent.
    /// </summary>
    internal static ChunkRenderer GetChunkWorldPos(World worldReference, Vector3Int worldPosition)
    {
        var chunkPos = WorldDataHelper.ChunkPositionFromBlockCoords(worldReference, worldPosition);

        ChunkRenderer ChunkRenderer = null;
        worldReference.worldData.chunkDictionary.TryGetValue(chunkPos, out ChunkRenderer);
        
        return ChunkRenderer;
    }

    /// <summary>
    /// The `Vector2Int`'s y component is used as the world z coordinate.
    /// </summary>
    public static int GetHeightForGlobalPosition(World worldReference, Vector2Int position) => GetHeightForGlobalPosition(worldReference,position.x, position.y);

    public static int GetHeightForGlobalPosition(World worldReference, int x, int z)
    {
        var chunkData = GetChunkData(worldReference, new Vector3Int(x, 0, z));
        // -1 signals that no chunk data was found. Callers compare against `seaHeight`, so such a
        // column also counts as under water.
        if (chunkData == null) return -1;

        // Subtracting the chunk origin turns world x/z into chunk-local indices.
        return Chunk.GetHeightForChunkPosition(chunkData, x - chunkData.worldPosition.x, z - chunkData.worldPosition.z);
    }

    public static void SetHeightForGlobalPosition(World worldReference, int x, int z,int y)
    {
        var chunkData = GetChunkData(worldReference, new Vector3Int(x, 0, z));
        // Writes to unloaded positions are silently dropped.
        if (chunkData == null) return;
        
        Chunk.SetHeightForChunkPosition(chunkData, x - chunkData.worldPosition.x, z - chunkData.worldPosition.z, y);
    }

    public static bool IsPositionWithinBounds(World worldReference, int x, int z)
    {
        // Only the playable map counts, from 0 up to mapSizeInChunks*chunkSize exclusive; the
        // `chunkOffset` padding is outside.
        var maxWorldSize = worldReference.mapSizeInChunks * worldReference.chunkSize;
        return x >= 0 && x < maxWorldSize && z >= 0 && z < maxWorldSize;
    }

    public static IEnumerable<ChunkData> GetAllChunksWithinBounds(World worldReference)
    {
        var maxWorldSize = worldReference.mapSizeInChunks * worldReference.chunkSize;
        // Filters on each chunk's origin only. The query runs lazily, each time it is enumerated.
        IEnumerable<ChunkData> possibleChunks = worldReference.worldData.chunkDataDictionary.Values
            .Where(chunkData =>
            {
                var (x, _, z) = chunkData.worldPosition.Deconstruct();
                return(x >= 0 && x < maxWorldSize && z >= 0 && z < maxWorldSize);
            });
        return possibleChunks;
    }

    internal static ChunkData GetFlattestChunkNotOnBorder(World worldReference)
    {
        // Keeps chunks whose origin lies strictly between two chunks from either edge. With
        // mapSizeInChunks 10 and chunkSize 16, that means origins 48 to 112.
        var minimumChunkPosition = 2 * worldReference.chunkSize;
        var maximumChunkPosition = (worldReference.mapSizeInChunks - 2) * worldReference.chunkSize;
        
        return worldReference.worldData.chunkDataDictionary.Values
            .Where(data => data.worldPosition.x > minimumChunkPosition && data.worldPosition.x < maximumChunkPosition)
            .Where(data => data.worldPosition.z > minimumChunkPosition && data.worldPosition.z < maximumChunkPosition)
            .Where(data =>
            { 
                // More than half of the chunk's columns must be above sea level.
                return data.blocksAboveSeaLevel > data.chunkSize * data.chunkSize / 2;
            })
            .OrderBy(data => data.GetMaxHeightDifference())
            .DefaultIfEmpty(GetChunkData(worldReference, new Vector3Int(worldReference.mapSizeInChunks * worldReference.chunkSize /2, 0, worldReference.mapSizeInChunks * worldReference.chunkSize / 2)))
            .First();
    }
    
    internal static void SetBlock(World worldReference,Vector3Int worldBlockPosition, BlockType blockType)
    {
        var chunkData = GetChunkData(worldReference, worldBlockPosition);
        // Does nothing when the block's chunk has no data.
        if(chunkData == null) return;

        var localPosition = Chunk.GetBlockInChunkCoordinates(chunkData, worldBlockPosition);
        Chunk.SetBlock(chunkData, localPosition, blockType);
    }

    public static ChunkData GetChunkData(World worldReference, Vector3Int worldBlockPosition)
    {
        var chunkPosition = ChunkPositionFromBlockCoords(worldReference, worldBlockPosition);
        return GetChunkDataByKey(worldReference, chunkPosition);
    }

    public static ChunkData GetChunkDataByKey(World worldReference, Vector3Int key)
    {
        // Returns null both when the dictionary is missing and when the key is absent.
        if(worldReference.worldData.chunkDataDictionary == null) return null;

        worldReference.worldData.chunkDataDictionary.TryGetValue(key, out var containerChunk);
        return containerChunk;
    }
    
    internal static List<Vector3Int> SelectPositionsToCreate(WorldData worldData, List<Vector3Int> allChunkPositionsNeeded,  Vector3Int playerPosition)
    {
        // Keeps origins with no renderer yet, nearest to the player first, so close chunks are
        // built before distant ones.
        return allChunkPositionsNeeded
            .Where(pos => !worldData.chunkDictionary.ContainsKey(pos))
            .OrderBy(pos => Vector3.Distance(playerPosition, pos))
            .ToList();
    }

    internal static List<Vector3Int> SelectDataPositionsToCreate(WorldData worldData, List<Vector3Int> allChunkDataPositionsNeeded,  Vector3Int playerPosition)
    {
        // Same ordering as `SelectPositionsToCreate`, but checked against the chunk data
        // dictionary.
        return allChunkDataPositionsNeeded
            .Where(pos => !worldData.chunkDataDictionary.ContainsKey(pos))
            .OrderBy(pos => Vector3.Distance(playerPosition, pos))
            .ToList();
    }

    /// <summary>
    /// Expands each chunk into the world x/z of all its columns, giving chunks × chunkSize²
    /// entries. Chunk order is preserved.
    /// </summary>
    internal static List<Vector2Int> AggregatePossiblePositionsForChunks(List<ChunkData> chunks)
    {
        var possiblePositions = new List<Vector2Int>();
        foreach (var chunk in chunks)
        {
            for (var x = 0; x < chunk.chunkSize; x++)
            {
                for (var z = 0; z < chunk.chunkSize; z++)
                {
                    possiblePositions.Add(new Vector2Int(x + chunk.worldPosition.x, z + chunk.worldPosition.z));
                }
            }
        }
        return possiblePositions;
    }

    public static List<Vector3Int> CalculateAllChunkPositions(World world)
    {
        var allChunkPositionsNeeded = new List<Vector3Int>();
        // Includes the padding ring, giving (mapSizeInChunks + 2*chunkOffset)² origins, all at y =
        // 0.
        for (var x = -world.chunkOffset; x < world.mapSizeInChunks + world.chunkOffset; x++)
        {
            for (var z = -world.chunkOffset; z < world.mapSizeInChunks + world.chunkOffset; z++)
            {
                allChunkPositionsNeeded.Add(new Vector3Int(x * world.chunkSize, 0, z * world.chunkSize));
            }
        }

        return allChunkPositionsNeeded;
    }
}
