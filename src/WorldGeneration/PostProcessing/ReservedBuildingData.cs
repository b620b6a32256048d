/*
 * A reserved building footprint: anchor position, unrotated width and height, facing, and a
 * recreation-area flag. The facing is applied to the size when checking overlap.
 */
using RensaTro.Enums;
using UnityEngine;

namespace WorldGeneration.PostProcessing
{
    public class ReservedBuildingData
    {
        public Vector3Int position;
        public readonly int width;
        public readonly int height;
        public readonly Facing facing;
        public readonly bool isRecreationArea;

        public ReservedBuildingData(Vector3Int position, int width, int height, Facing facing, bool isRecreationArea)
        {
            this.position = position;
            this.width = width;
            this.height = height;
            this.facing = facing;
            this.isRecreationArea = isRecreationArea;
        }
    }
}
