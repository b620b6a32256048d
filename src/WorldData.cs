/*
 * Position-keyed lookups for chunk data, renderers, flora and roads, plus chunk dimensions; copies
 * of this struct share the same dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

public struct WorldData
{
    public Dictionary<Vector3Int, ChunkData> chunkDataDictionary;

    public Dictionary<Vector3Int, ChunkRenderer> chunkDictionary;

    public Dictionary<Vector3Int, GameObject> floraDictionary;

    public Dictionary<Vector3Int, GameObject> roadDictionary;

    public int chunkSize;

    public int chunkHeight;
}
