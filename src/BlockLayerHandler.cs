/*
 * Base of a chain of layer handlers: each one tries to fill a single block position and hands it
 * to the next handler when it does not claim it.
 */
using UnityEngine;

public abstract class BlockLayerHandler : MonoBehaviour
{
    [SerializeField]
    BlockLayerHandler Next; // Next in the chain, executed when this block fails to execute's TryHandling

    protected abstract bool TryHandling(ChunkData chunkData, int x, int y, int z, int surfaceHeightNoise, Vector2Int mapSeedOffset);

    public bool Handle(ChunkData chunkData, int x, int y, int z, int surfaceHeightNoise, Vector2Int mapSeedOffset)
    {
        if (x == 17 && z == 12) { Debug.LogWarning("Handlin'"); }

        if (TryHandling(chunkData, x, y, z, surfaceHeightNoise, mapSeedOffset))
            return true;
        // Returns false only when no handler down the chain claimed the position.
        if (Next != null && Next.Handle(chunkData, x, y, z, surfaceHeightNoise, mapSeedOffset))
            return true;

        return false;
    }
}
