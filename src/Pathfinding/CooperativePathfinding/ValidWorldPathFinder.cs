using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding.CooperativePathfinding
{
    /// <summary>
    /// Terrain connectivity for placing the starting buildings: columns belong to one region when
    /// a walk of steps at most one block high joins them. Water counts as sea height, since roads
    /// bridge it. The regions are computed once and kept until CleanUp.
    /// </summary>
    public static class ValidWorldPathFinder
    {
        private static int[,] _regions;

        public static void InitializeConnectedPositions()
        {
            var world = MonoSingleton<World>.Instance;
            var size = world.mapSizeInChunks * world.chunkSize;
            _regions = new int[size, size];
            var region = 0;

            for (var x = 0; x < size; x++)
            {
                for (var z = 0; z < size; z++)
                {
                    if (_regions[x, z] != 0) continue;

                    region++;
                    _regions[x, z] = region;
                    var open = new Queue<Vector2Int>();
                    open.Enqueue(new Vector2Int(x, z));
                    while (open.Count > 0)
                    {
                        var current = open.Dequeue();
                        foreach (var direction in SharedSpacePathFinder.Directions)
                        {
                            var next = current + direction;
                            if (!WorldDataHelper.IsPositionWithinBounds(world, next.x, next.y) || _regions[next.x, next.y] != 0 ||
                                Math.Abs(GetWalkingHeight(world, next) - GetWalkingHeight(world, current)) > 1) continue;

                            _regions[next.x, next.y] = region;
                            open.Enqueue(next);
                        }
                    }
                }
            }
        }

        public static bool ArePositionsConnected(int x1, int z1, int x2, int z2)
        {
            return _regions[x1, z1] == _regions[x2, z2];
        }

        public static void CleanUp()
        {
            _regions = null;
        }

        /// <summary>
        /// The water columns on a four-connected line from a to b (a excluded), the ones to raise to
        /// sea height for a land path.
        /// </summary>
        public static List<Vector2Int> GetStraightWaterPathBetweenTwoPositions(Vector2Int a, Vector2Int b)
        {
            var world = MonoSingleton<World>.Instance;
            var path = new List<Vector2Int>();
            var current = a;
            while (current != b)
            {
                var deltaX = b.x - current.x;
                var deltaZ = b.y - current.y;
                current += Math.Abs(deltaX) >= Math.Abs(deltaZ)
                    ? new Vector2Int(Math.Sign(deltaX), 0)
                    : new Vector2Int(0, Math.Sign(deltaZ));

                if (WorldDataHelper.GetHeightForGlobalPosition(world, current) < WorldDataHelper.seaHeight)
                {
                    path.Add(current);
                }
            }

            return path;
        }

        private static int GetWalkingHeight(World world, Vector2Int position)
        {
            return Math.Max(WorldDataHelper.GetHeightForGlobalPosition(world, position), WorldDataHelper.seaHeight);
        }
    }
}
