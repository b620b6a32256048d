/*
 * Stateless helpers for building placement: a chunk-based distance band test around spawn, and
 * mappings between neighbour offsets, facings and rotated footprint sizes.
 */
using System;
using RensaTro.Enums;
using UnityEngine;

namespace WorldGeneration.PostProcessing
{
    public class BuildingPositionUtils
    {
        public static bool IsPositionWithinDistanceBoundsOfSpawn(Vector3Int spawn, Vector3Int other, int minimumDistance, int maximumDistance)
        {
            var chunkSize = MonoSingleton<World>.Instance.chunkSize;
            // Integer division turns block coordinates into chunk indices.
            var spawnChunkCoor = new
            {
                x = spawn.x / chunkSize,
                z = spawn.z / chunkSize
            };
            
            var otherChunkCoor = new
            {
                x = other.x / chunkSize,
                z = other.z / chunkSize
            };
            
            var deltaX = Mathf.Abs(otherChunkCoor.x - spawnChunkCoor.x);
            var deltaY = Mathf.Abs(otherChunkCoor.z - spawnChunkCoor.z);

            var shortLength = Mathf.Min(deltaX, deltaY);
            var longLength = Mathf.Max(deltaX, deltaY);
                
            var diagonalSteps = shortLength;
            var straightSteps = longLength - shortLength;
                
            // Diagonal chunk steps cost √2 and straight steps cost 1. A delta of (2, 1) gives
            // about 2.41, which is inside a band of 2 to 3. A delta of (3, 1) gives about 3.41,
            // which is outside it.
            var horizontalAndVerticalDistance = Math.Sqrt(2) * diagonalSteps + straightSteps;
            return horizontalAndVerticalDistance >= minimumDistance && horizontalAndVerticalDistance <= maximumDistance;
        }

        /// <summary>
        /// Any offset other than the four unit directions maps to Backward.
        /// </summary>
        public static Facing MapNeighbourToFacing(Vector2Int position)
        {
            if (position == Vector2Int.up) return Facing.Right;
            if (position == Vector2Int.right) return Facing.Down;
            if (position == Vector2Int.left) return Facing.Up;
            if (position == Vector2Int.down) return Facing.Backward;

            return Facing.Backward;
        }

        public static Vector2Int MapBuildingToFacing(int width, int height, Facing facing)
        {
            // Up and Down swap the footprint axes, so a 3×5 building facing Up occupies 5×3.
            if (facing is Facing.Up or Facing.Down)
            { 
                return new Vector2Int(height, width);
            }
            return new Vector2Int(width, height);
        }
    }
}
