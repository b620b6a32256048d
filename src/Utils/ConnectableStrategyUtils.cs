/*
 * Checks, prices, lays out and draws roads and decor on the world grid. Validity answers are
 * cached per position in one shared dictionary that lasts until ResetValidPositionsCache clears
 * it. Costs are built on those validity answers. The line and rectangle helpers return grid cells
 * at the terrain height read from World.Instance, together with the yaws for road ends and
 * corners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Math = System.Math;

namespace Utils
{
    public static class ConnectableStrategyUtils
    {
        /// <summary>
        /// Unity's Graphics.DrawMeshInstanced takes at most 1023 matrices per call, so larger
        /// batches are split into pages of this size.
        /// </summary>
        private const int DRAW_MESH_INSTANCED_PAGE_LIMIT = 1023;
        
        /// <summary>
        /// The order of these offsets decides which of several equally short breadth-first paths is
        /// kept, because the first neighbour to reach a cell becomes its parent.
        /// </summary>
        private static readonly List<Vector2Int> Directions = new()
        {
            Vector2Int.right, Vector2Int.up, Vector2Int.left, Vector2Int.down
        };

        /// <summary>
        /// Keyed by position alone, so the flags of whichever call first checks a position decide
        /// the cached answer for later calls with other flags, until ResetValidPositionsCache
        /// clears it.
        /// </summary>
        private static readonly Dictionary<Vector3Int, bool> ValidPositionsCache = new();

        public static void ResetValidPositionsCache()
        {
            ValidPositionsCache.Clear();
        }

        public static bool IsValidRoadPosition(Vector3Int position, ModCore.IRoadDefinition definition)
        {
            return IsValidPosition(position, definition.BridgeAllowed, false);
        }

        public static bool IsValidDecorPosition(this Vector3Int position)
        {
            return IsValidPosition(position, false, true);
        }

        /// <summary>
        /// The checks run in order: cache, world bounds, water, then a building with an instance on
        /// the cell. The first check that fails stores false, and passing all of them stores true.
        /// Such a building always blocks decor, and blocks a road only when its definition is not
        /// placeable on roads.
        /// </summary>
        private static bool IsValidPosition(Vector3Int position, bool bridgeAllowed, bool isDecor)
        {
            var (x, y, z) = position.Deconstruct();
            
            if (ValidPositionsCache.TryGetValue(position, out var cachedValue))
            {
                return cachedValue;
            }
            
            if (!WorldDataHelper.IsPositionWithinBounds(World.Instance, x,  z))
            {
                // out of bounds
                ValidPositionsCache.Add(position, false);
                return false;
            }

            if (IsOnWater(y) &&
                !bridgeAllowed)
            {
                // can't build on water unless bridge
                ValidPositionsCache.Add(position, false);
                return false;
            }

            // can't build on building
            var building = GridManager.GridBuilder.grid.GetGridObjectBuilding(x, z);
            if (building != null &&
                building.Instance != null &&
                (!((ModCore.IBuildingDefinition)building.GridTypeDefinition).PlaceableOnRoad ||
                isDecor))
            {
                ValidPositionsCache.Add(position, false);
                return false;
            }

            ValidPositionsCache.Add(position, true);
            return true;
        }

        /// <summary>
        /// Sums the per-cell costs, so invalid cells and cells already holding the same road add
        /// nothing.
        /// </summary>
        public static int CalculateRoadCost(IEnumerable<Vector3Int> positions, ModCore.IRoadDefinition definition)
        {
            return positions.Sum(position => CalculateRoadCost(position, definition));
        }

        /// <summary>
        /// Returns 0 for an invalid cell or for one that already holds this road definition.
        /// Otherwise it returns the gold cost, tripled below sea height: a road costing 10 costs 30
        /// on a water cell.
        /// </summary>
        public static int CalculateRoadCost(Vector3Int position, ModCore.IRoadDefinition definition)
        {
            if (!IsValidRoadPosition(position, definition))
                return 0;

            var isSameRoad = definition.Equals(GridManager.GridBuilder.grid
                .GetGridObjectRoad(position.x, position.z)?.GridTypeDefinition);

            // no extra costs if the same road
            if (isSameRoad)
                return 0;

            return IsOnWater(position.y)
                ? definition.GoldCost * 3
                : definition.GoldCost;
        }

        public static int CalculateDecorCost(IEnumerable<Vector3Int> positions, ModCore.IBuildingDefinition definition)
        {
            return positions.Sum(position => CalculateDecorCost(position, definition));
        }

        /// <summary>
        /// Decor has no water surcharge: a valid cell costs the full gold cost and an invalid one
        /// costs nothing.
        /// </summary>
        public static int CalculateDecorCost(Vector3Int position, ModCore.IBuildingDefinition definition)
        {
            if (!IsValidDecorPosition(position))
                return 0;

            return definition.GoldCost;
        }

        public static Matrix4x4 ConvertToMatrix(this Vector3Int position) => ConvertToMatrix(position, Quaternion.identity);

        /// <summary>
        /// Centres the instance on the cell at x+0.5 and z+0.5, and 0.6 above the height. The
        /// height is first raised to sea level, so cells under water draw at the surface.
        /// </summary>
        public static Matrix4x4 ConvertToMatrix(this Vector3Int position, Quaternion rotation)
        {
            var (x, y, z) = position.Deconstruct();
            y = Math.Max(y, WorldDataHelper.seaHeight);
            return Matrix4x4.TRS(new Vector3(x + 0.5f, y + 0.6f, z + 0.5f), rotation, Vector3.one);
        }

        /// <summary>
        /// Along x, the yaw is 180 degrees when b has the higher x and none otherwise. Along z, it
        /// is 90 when b has the higher z and 270 otherwise, and the z case also covers a equal to
        /// b.
        /// </summary>
        public static Quaternion GetEndRotation(this Vector3Int a, Vector3Int b)
        {
            if (a.x != b.x)
            {
                return a.x < b.x ? Quaternion.Euler(0, 180, 0) : Quaternion.identity;
            }

            return a.z < b.z ? Quaternion.Euler(0, 90, 0) : Quaternion.Euler(0, 270, 0);
        }

        /// <summary>
        /// Picks one of four yaws from the quadrant b lies in relative to a, and the two directions
        /// map the same quadrant differently: b at higher x and higher z gives 90 horizontally but
        /// 270 vertically.
        /// </summary>
        public static Quaternion GetCornerRotation(this Vector3Int a, Vector3Int b, bool horizontalDirection)
        {
            if (horizontalDirection)
            {
                if (a.x < b.x)
                {
                    return a.z < b.z ? Quaternion.Euler(0, 90, 0) : Quaternion.identity;
                }

                return a.z < b.z ? Quaternion.Euler(0, 180, 0) : Quaternion.Euler(0, 270, 0);
            }

            if (a.x < b.x)
            {
                return a.z < b.z ? Quaternion.Euler(0, 270, 0) : Quaternion.Euler(0, 180, 0);
            }

            return a.z < b.z ? Quaternion.identity : Quaternion.Euler(0, 90, 0);
        }

        /// <summary>
        /// True when both x and z differ, or when z is equal (including a equal to b). It is false
        /// only when z differs and x is equal.
        /// </summary>
        public static bool IsHorizontal(this Vector3Int a, Vector3Int b)
        {
            return a.x != b.x && a.z != b.z ||
                   a.z == b.z;
        }

        public static bool HasCornerPosition(Vector3Int a, Vector3Int b)
        {
            return a.x != b.x && !(a.z == b.z);
        }

        /// <summary>
        /// A horizontal-first route runs along a's row to b's column, so the corner is (b.x, a.z).
        /// Otherwise it is (a.x, b.z), taking the terrain height at that cell.
        /// </summary>
        public static Vector3Int GetCornerPositionBetween(this Vector3Int a, Vector3Int b, bool horizontalDirection)
        {
            if (horizontalDirection)
            {
                var height = WorldDataHelper.GetHeightForGlobalPosition(World.Instance, b.x, a.z);
                return new Vector3Int(b.x, height, a.z);
            }

            var height2 = WorldDataHelper.GetHeightForGlobalPosition(World.Instance, a.x, b.z);
            return new Vector3Int((int)a.x, height2, (int)b.z);
        }

        /// <summary>
        /// Returns the cells strictly between a and b on one z row, with both ends excluded: x 2
        /// and 5 give x 3 and 4. Different rows or an equal x give an empty list.
        /// </summary>
        public static List<Vector3Int> GetHorizontalPositionsBetween(this Vector3Int a, Vector3Int b)
        {
            var result = new List<Vector3Int>();

            if (a.x == b.x || a.z != b.z)
                return result;

            var (start, end) = MapToStartAndEnd(a.x < b.x, a, b);

            for (int k = start.x + 1; k < end.x; k++)
            {
                var height = WorldDataHelper.GetHeightForGlobalPosition(World.Instance, k, a.z);
                result.Add(new Vector3Int(k, height, a.z));
            }

            return result;
        }

        public static List<Vector3Int> GetVerticalPositionsBetween(this Vector3Int a, Vector3Int b)
        {
            var result = new List<Vector3Int>();

            if (a.z == b.z || a.x != b.x)
                return result;

            var (start, end) = MapToStartAndEnd(a.z < b.z, a, b);

            for (int k = start.z + 1; k < end.z; k++)
            {
                var height = WorldDataHelper.GetHeightForGlobalPosition(World.Instance, (int)a.x, k);
                result.Add(new Vector3Int((int)a.x, height, k));
            }

            return result;
        }

        /**
         * This method is a simplified BFS that generates the shortest path between 2 points.
         * It also draws the path in the wanted direction if said points form a 2D rectangle (x != z).
         * It does not take in account obstacles, water etc.
         */
        public static List<Vector3Int> GetFreeDrawPositionsBetween(this Vector3Int a, Vector3Int b)
        {
            var result = new List<Vector3Int> { a, b };

            if (a.z == b.z && a.x == b.x)
                return result;

            if (a.z == b.z)
            {
                result.AddRange(GetHorizontalPositionsBetween(a, b));
            }
            else if (a.x == b.x)
            {
                result.AddRange(GetVerticalPositionsBetween(a, b));
            }
            else
            {
                // Has no bounds or obstacles, so the search always reaches b after exploring about
                // a diamond of cells whose radius is the Manhattan distance.
                var flatA = a.ToVector2Int();
                var flatB = b.ToVector2Int();

                var queue = new Queue<Vector2Int>();
                queue.Enqueue(a.ToVector2Int());

                var parents = new Dictionary<Vector2Int, Vector2Int?> { [flatA] = null };
                var distances = new Dictionary<Vector2Int, int> { [flatA] = 0 };

                while (queue.Count > 0)
                {
                    var current = queue.Dequeue();
                    // Walks the parent links from b back to a, whose parent is null, adding each
                    // cell at its terrain height. The hash set drops exact duplicates, and the
                    // returned list is not in path order.
                    if (current == flatB)
                    {
                        var positions = result.ToHashSet();
                        Vector2Int? parent = flatB;
                        while (parent.HasValue)
                        {
                            var height = WorldDataHelper.GetHeightForGlobalPosition(World.Instance, parent.Value);
                            positions.Add(parent.Value.ToVector3Int().SetY(height));
                            parent = parents[parent.Value];
                        }

                        return positions.ToList();
                    }

                    foreach (var direction in Directions)
                    {
                        var newPosition = current + direction;
                        var distance = distances[current] + 1;

                        // Skips cells already reached at an equal or shorter distance, so each
                        // cell keeps its first parent. From (0,0) to (2,1), (2,1) is first reached
                        // from (2,0), which gives the path (0,0), (1,0), (2,0), (2,1).
                        if (distances.ContainsKey(newPosition) && !(distance < distances[newPosition])) continue;
                        queue.Enqueue(newPosition);
                        parents[newPosition] = current;
                        distances[newPosition] = distance;
                    }
                }
            }

            return result.ToList();
        }

        /// <summary>
        /// Includes both corners and expects a to be no greater than b on each axis, as
        /// MapRectangularSelection returns; otherwise the list is empty. The vector's y is the
        /// world z, so (0,0) to (1,2) yields six cells.
        /// </summary>
        public static List<Vector3Int> GetRectanglePositionsBetween(Vector2Int a, Vector2Int b)
        {
            List<Vector3Int> result = new();

            for (var x = a.x; x <= b.x; x++)
            {
                for (var y = a.y; y <= b.y; y++)
                {
                    var height = WorldDataHelper.GetHeightForGlobalPosition(World.Instance, x, y);
                    result.Add(new Vector3Int(x, height, y));
                }
            }

            return result;
        }

        private static Tuple<Vector3Int, Vector3Int> MapToStartAndEnd(bool condition, Vector3Int a, Vector3Int b)
        {
            return !condition
                ? new Tuple<Vector3Int, Vector3Int>(b, a)
                : new Tuple<Vector3Int, Vector3Int>(a, b);
        }

        public static Tuple<Vector2Int, Vector2Int> MapRectangularSelection(Vector3Int a, Vector3Int b)
        {
            var xMin = Math.Min(a.x, b.x);
            var zMin = Math.Min(a.z, b.z);
            var xMax = Math.Max(a.x, b.x);
            var zMax = Math.Max(a.z, b.z);

            return new Tuple<Vector2Int, Vector2Int>(new Vector2Int(xMin, zMin), new Vector2Int(xMax, zMax));
        }

        public static bool IsOnWater(int y)
        {
            return y < WorldDataHelper.seaHeight;
        }

        /// <summary>
        /// Groups the matrices by index into consecutive pages with one draw call each: 2500
        /// matrices become 1023, 1023 and 454, and an empty list draws nothing.
        /// </summary>
        public static void DrawMeshInstancedPaged(this Mesh mesh, Material material, List<Matrix4x4> matrices)
        {
            matrices.Select((x, i) => new
                {
                    Index = i,
                    Value = x
                })
                .GroupBy(x => x.Index / DRAW_MESH_INSTANCED_PAGE_LIMIT)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList()
                .ForEach(matricesPage => { Graphics.DrawMeshInstanced(mesh, 0, material, matricesPage); });
        }
    }
}
