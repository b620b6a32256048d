/*
 * Places tree and foliage prefabs on top of a chunk column. TryHandling samples domain-warped
 * forest noise at the column's world position. Above forestTreshold it makes position-seeded rolls
 * for a tree and then for foliage; otherwise it makes an unseeded roll for foliage alone.
 * getPrefabToSpawn rebuilds the seed to choose a prefab, and SpawnPrefabOnChunk instantiates it
 * under the chunk's renderer, registers it and records its position in takenPositions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FloraLayerHandler : BlockLayerHandler
{
    [Range(0, 1)]
    public float forestTreshold = .5f;

    [Range(0, 1)]
    public float folliageTreshhold = .05f;

    [SerializeField]
    NoiseSettings forestNoiseSettings;

    public DomainWarping domainWarping;
    public World world;

    public List<GameObject> forestPrefabs;

    public List<GameObject> foliagePrefabs;

    public List<BlockType> validFoliageBLocks;

    /// <summary>
    /// Keyed by world position, including the half-block vertical offset added in
    /// SpawnPrefabOnChunk.
    /// </summary>
    public Dictionary<Vector3, bool> takenPositions = new Dictionary<Vector3, bool>();

    public bool addFoliage = true;

    public int forrestModuloOffset = 19;

    public int foliageModuloOffset = 37;

    protected override bool TryHandling(ChunkData chunkData, int x, int y, int z, int surfaceHeight, Vector2Int mapSeedOffset)
    {
        // Columns below sea level use the sea height instead, so flora is tested at the water top.
        if (surfaceHeight < WorldDataHelper.seaHeight)
            surfaceHeight = WorldDataHelper.seaHeight;


        // Skips chunks whose base lies above that height.
        if (chunkData.worldPosition.y > surfaceHeight)
            return false;

        forestNoiseSettings.worldOffset = mapSeedOffset;
        float forestNoise = domainWarping.GenerateDomainNoise(chunkData.worldPosition.x + x, chunkData.worldPosition.z + z, forestNoiseSettings);
        int targetUp = surfaceHeight;

        // Chunks below zero test the chunk's top instead, at worldPosition.y plus chunkHeight.
        if (chunkData.worldPosition.y < 0)
        {
            targetUp = chunkData.worldPosition.y + chunkData.chunkHeight;
        }

        if (forestNoise > forestTreshold && forestPrefabs.Any())
        {
            Vector3Int pos = new Vector3Int(x, targetUp, z);

            // The seed mixes the map offset, the chunk position and the column, so the same inputs
            // always give the same rolls.
            System.Random rand = new System.Random((int)(((chunkData.worldReference.mapSeedOffset.x + chunkData.worldPosition.x + (pos.x)) / (forestNoise) +
                (pos.y) * chunkData.worldReference.mapSeedOffset.y * chunkData.worldPosition.y)) *
                (int)(((pos.z) + (chunkData.worldReference.mapSeedOffset.y * chunkData.worldPosition.z)) / forestNoise));
            // rand.Next(0, n) % n is zero only when the draw is 0. With the default of 19, a tree
            // spawns in about one valid column in 19, and foliage then gets a 1 in 37 draw.
            if (IsValidFolliageBlock(Chunk.GetBlockFromChunkCoordinates(chunkData, pos)) && rand.Next(0, forrestModuloOffset) % forrestModuloOffset == 0)
            {
                SpawnPrefabOnChunk(getPrefabToSpawn(forestPrefabs, forestNoise, pos, chunkData), chunkData, pos);
            }
            else if (addFoliage && IsValidFolliageBlock(Chunk.GetBlockFromChunkCoordinates(chunkData, pos)) && rand.Next(0, foliageModuloOffset) % foliageModuloOffset == 0 && forestNoise > folliageTreshhold)
            {
                SpawnPrefabOnChunk(getPrefabToSpawn(foliagePrefabs, forestNoise, pos, chunkData), chunkData, pos); ;
            }
            // Forest columns are claimed even when nothing spawns, so later handlers in the chain
            // are not reached.
            return true;
        }
        else if (addFoliage && IsValidFolliageBlock(Chunk.GetBlockFromChunkCoordinates(chunkData, new Vector3Int(x, targetUp, z))))
        {
            Vector3Int pos = new Vector3Int(x, targetUp, z);
            // This Random is unseeded, so foliage outside forests varies between runs, although
            // the prefab choice still comes from the seeded formula.
            System.Random rand = new System.Random();
            if (IsValidFolliageBlock(Chunk.GetBlockFromChunkCoordinates(chunkData, pos)) && rand.Next(0, foliageModuloOffset) % foliageModuloOffset == 0 && forestNoise > folliageTreshhold)
            {
                SpawnPrefabOnChunk(getPrefabToSpawn(foliagePrefabs, forestNoise, pos, chunkData), chunkData, pos);
            }
            return true;
        }
        return false;
    }

    private bool IsValidFolliageBlock(BlockType block)
    {
        return validFoliageBLocks.Contains(block);
    }


    /// <summary>
    /// Rebuilds the Random with the seed expression used in TryHandling, from the same position.
    /// </summary>
    private GameObject getPrefabToSpawn(List<GameObject> objects, float noise, Vector3 posin, ChunkData chunkData)
    {
        System.Random rand = new System.Random((int)(((chunkData.worldReference.mapSeedOffset.x + chunkData.worldPosition.x + (posin.x)) / (noise) +
            (posin.y) * chunkData.worldReference.mapSeedOffset.y * chunkData.worldPosition.y)) *
            (int)(((posin.z) + (chunkData.worldReference.mapSeedOffset.y * chunkData.worldPosition.z)) / noise));
        // The first two samples decided whether to spawn in TryHandling, so they are skipped here.
        rand.Next();
        rand.Next();
        return objects[rand.Next(0, objects.Count)];
    }

    public void SpawnPrefabOnChunk(GameObject prefab, ChunkData chunkData, Vector3Int posin)
    {

        // The chunk renderer supplies the world offset and becomes the parent of the spawned
        // object; without a renderer nothing is placed.
        ChunkRenderer chunkRenderer = WorldDataHelper.GetChunk(chunkData.worldReference, chunkData.worldPosition);

        if (chunkRenderer?.transform != null)
        {
            System.Random rand = new System.Random();
            // Converts chunk-local coordinates to world space, raised by half a block.
            Vector3 pos = new Vector3(posin.x + chunkRenderer.transform.position.x, posin.y + chunkRenderer.transform.position.y + .5f, posin.z + chunkRenderer.transform.position.z);
            if (!takenPositions.ContainsKey(pos))
            {
                // Positions below height 1 are skipped.
                if (pos.y >= 1)
                {
                    // Random yaw in whole degrees from 0 to 359.
                    var go = Instantiate(prefab, pos, Quaternion.Euler(0, rand.Next(0, 360), 0), chunkRenderer.transform);
                    world.prefabManager.AddPrefabInstance(go.GetComponent<GPUInstancer.GPUInstancerPrefab>(), true);
                    takenPositions.Add(pos, true);

                    WorldDataHelper.RegisterFlora(chunkData.worldReference, new Vector3Int((int)pos.x, (int)pos.y, (int)pos.z), go);
                }
            }
        }
    }
}
