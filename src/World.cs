/*
 * GenerateWorldData must finish before GenerateWorld, which only builds renderers for positions
 * that already have chunk data. Both passes hand their per-chunk step to RunOverFrames, which runs
 * it in a coroutine and returns a Task that completes after the pass's flag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GPUInstancer;
using UnityEngine;
using Utils;

/// <summary>
/// The level's voxel world: chunk data for the whole map is generated first, chunk renderers around
/// a position afterwards. Each step makes chunksPerFrame chunks a frame, so the loading screen can
/// show its progress; its task completes, and its flag is set, when the last chunk is done.
/// </summary>
public class World : MonoSingleton<World>
{
    public int seaHeight = 1;
    public Vector2Int mapSeedOffset;

    public int chunkSize = 16;
    public int chunkHeight = 16;
    public int mapSizeInChunks = 8;
    /// <summary>
    /// Extra ring of chunks generated around the map.
    /// </summary>
    public int chunkOffset = 1;
    public int chunkDrawingRange = 8;
    public int chunksPerFrame = 10;

    public BiomeGenerator biomeGenerator;
    public GPUInstancerPrefabManager prefabManager;
    public GPUInstancerPrefabManager crowdManager;

    public WorldData worldData;

    /// <summary>
    /// Both passes overwrite it, so it holds the total of the pass started last. That pass's
    /// counter, chunkDataCreatedCount or chunksLoaded, counts up to it.
    /// </summary>
    public int chunksToCreate;
    public int chunkDataCreatedCount;
    public int chunksLoaded;

    public bool IsWorldDataGenerated { get; private set; }
    public bool IsWorldCreated { get; private set; }
    public bool GridLinesOn { get; private set; }

    public Task GenerateWorldData()
    {
        // A fresh WorldData replaces the previous one, together with its renderer and flora
        // dictionaries.
        worldData = new WorldData
        {
            chunkSize = chunkSize,
            chunkHeight = chunkHeight,
            chunkDataDictionary = new Dictionary<Vector3Int, ChunkData>(),
            chunkDictionary = new Dictionary<Vector3Int, ChunkRenderer>(),
            floraDictionary = new Dictionary<Vector3Int, GameObject>()
        };

        // Cleared before the work starts, so the flag does not read as done while new data is
        // still filling in.
        IsWorldDataGenerated = false;
        var positions = WorldDataHelper.CalculateAllChunkPositions(this);
        chunksToCreate = positions.Count;
        chunkDataCreatedCount = 0;
        return RunOverFrames(positions, position =>
        {
            var chunkData = new ChunkData(chunkSize, chunkHeight, this, position);
            ForEachColumn(chunkData, (x, z) => biomeGenerator.ProcessChunkColumn(chunkData, x, z, mapSeedOffset));
            // Add throws on a repeated key, so each position from CalculateAllChunkPositions has
            // to be distinct.
            worldData.chunkDataDictionary.Add(position, chunkData);
            chunkDataCreatedCount++;
        }, () => IsWorldDataGenerated = true);
    }

    /// <summary>
    /// Creates the renderers within the drawing range of the position and runs the biome's
    /// additional layers (flora) on them.
    /// </summary>
    public Task GenerateWorld(Vector3Int position)
    {
        IsWorldCreated = false;
        var chunkPosition = WorldDataHelper.ChunkPositionFromBlockCoords(this, position);
        // Distinct drops repeated positions, which would make the Add below throw. ContainsKey
        // drops positions without generated data, whose lookup further down would throw.
        var positionsToCreate = WorldDataHelper.SelectPositionsToCreate(worldData,
                WorldDataHelper.GetChunkPositionsAroundPlayer(this, chunkPosition), position)
            .Distinct()
            .Where(worldData.chunkDataDictionary.ContainsKey)
            .ToList();
        chunksToCreate = positionsToCreate.Count;
        chunksLoaded = 0;

        return RunOverFrames(positionsToCreate, key =>
        {
            var chunkRenderer = new GameObject($"Chunk {key}").AddComponent<ChunkRenderer>();
            chunkRenderer.transform.SetParent(transform);
            chunkRenderer.transform.position = key.ToVector3();
            // Add throws if a renderer is already stored at this key in the current WorldData.
            worldData.chunkDictionary.Add(key, chunkRenderer);

            var chunkData = worldData.chunkDataDictionary[key];
            // Each flora handler gets the column, the chunk's world y and the column's surface
            // height; column (3, 5) passes x 3 and z 5.
            ForEachColumn(chunkData, (x, z) => biomeGenerator.additionalLayerHandlers.ForEach(handler =>
                handler.Handle(chunkData, x, chunkData.worldPosition.y, z, Chunk.GetHeightForChunkPosition(chunkData, x, z), mapSeedOffset)));
            chunksLoaded++;
        }, () => IsWorldCreated = true);
    }

    // Every caller forces the grid, so the flag only names the intent.
    public void ShowGrid(bool forceGridOn)
    {
        GridLinesOn = true;
    }

    public void HideGrid(bool forceGridOff)
    {
        GridLinesOn = false;
    }

    /// <summary>
    /// The entry is found by the object's current position as a Vector3Int, so flora moved after it
    /// was recorded would leave its entry behind.
    /// </summary>
    public void RemoveFlora(GameObject flora)
    {
        worldData.floraDictionary.Remove(flora.transform.position.ToVector3Int());
        prefabManager.RemovePrefabInstance(flora.GetComponent<GPUInstancerPrefab>(), true);
        Destroy(flora);
    }

    /// <summary>
    /// Roads have no worldData entry, so only the prefab manager registration and the object itself
    /// are removed.
    /// </summary>
    public void RemoveRoad(GameObject road)
    {
        prefabManager.RemovePrefabInstance(road.GetComponent<GPUInstancerPrefab>(), true);
        Destroy(road);
    }

    /// <summary>
    /// done runs before SetResult, so the IsWorld flag is already true when an awaiting caller
    /// continues.
    /// </summary>
    private Task RunOverFrames(List<Vector3Int> positions, Action<Vector3Int> step, Action done)
    {
        var completion = new TaskCompletionSource<bool>();
        StartCoroutine(StepOverFrames(positions, step, () =>
        {
            done();
            completion.SetResult(true);
        }));
        return completion.Task;
    }

    /// <summary>
    /// Yields after every chunksPerFrame steps. With 10 per frame and 25 positions, steps 1 to 10
    /// run in the calling frame, 11 to 20 in the next, and 21 to 25 plus done in a third. An empty
    /// list runs done before StartCoroutine returns. A chunksPerFrame of 0 throws
    /// DivideByZeroException.
    /// </summary>
    private IEnumerator StepOverFrames(List<Vector3Int> positions, Action<Vector3Int> step, Action done)
    {
        for (var i = 0; i < positions.Count; i++)
        {
            step(positions[i]);
            if ((i + 1) % chunksPerFrame == 0)
            {
                yield return null;
            }
        }

        done();
    }

    /// <summary>
    /// Visits chunkSize times chunkSize columns with x as the outer loop; a chunkSize of 16 gives
    /// 256 calls per chunk.
    /// </summary>
    private static void ForEachColumn(ChunkData chunkData, Action<int, int> action)
    {
        for (var x = 0; x < chunkData.chunkSize; x++)
        {
            for (var z = 0; z < chunkData.chunkSize; z++)
            {
                action(x, z);
            }
        }
    }
}
