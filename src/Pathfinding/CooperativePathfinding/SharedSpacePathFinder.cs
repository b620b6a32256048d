/*
 * Runs a uniform-cost grid search over the SpaceMap roads and offers it in three ways: a per-unit
 * search from the unit's cell that records the cells it assessed, cached building-to-building
 * queries seeded from a whole footprint, and uncached unit-to-building checks.
 * HasOrCalculatePathBetweenBuildings fills the static cache lazily and must run before
 * GetPathLengthBetweenBuildings. The Clear methods prune the cache as roads and buildings change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.GridMap.Scripts;
using Unity.Mathematics;
using UnityEngine;

namespace Pathfinding.CooperativePathfinding
{
    /// <summary>
    /// Shortest routes over the walkable roads of the space map, stepping at most one block up or
    /// down. A route may start anywhere in its start building and ends on a cell next to the target
    /// building at the same height. Routes between buildings are cached for all callers; an instance
    /// belongs to one unit and remembers the cells its last search assessed.
    /// </summary>
    public class SharedSpacePathFinder
    {
        /// <summary>
        /// Internal so that ValidWorldPathFinder steps through the same four neighbours in the same
        /// order.
        /// </summary>
        internal static readonly Vector2Int[] Directions = { Vector2Int.right, Vector2Int.up, Vector2Int.left, Vector2Int.down };

        /// <summary>
        /// Static and keyed by ordered building pairs, so every instance and caller shares the
        /// results, including failed searches.
        /// </summary>
        private static readonly Dictionary<(BuildingLocation, BuildingLocation), PathResult> Cache =
            new Dictionary<(BuildingLocation, BuildingLocation), PathResult>();

        /// <summary>
        /// SpaceMap indexes of the neighbours pushed during this instance's most recent search.
        /// </summary>
        private readonly HashSet<int> _assessed = new HashSet<int>();

        public bool HaveAssessed(Position3D position)
        {
            // Converts with the same SpaceMap.CalculateIndex that Search uses, so the lookup
            // matches the stored entries.
            return _assessed.Contains(MonoSingleton<SpaceMap>.Instance.CalculateIndex(position));
        }

        public void Clear()
        {
            _assessed.Clear();
        }

        public PathResult FindPath(Position3D start, BuildingLocation startBuilding, BuildingLocation target)
        {
            // Cleared first so the set describes only the search started here.
            _assessed.Clear();
            // One start cell; passing the unit's building makes that building's cells walkable at
            // its own height.
            return Search(new[] { start }, startBuilding, target, _assessed);
        }

        public static bool HasOrCalculatePathBetweenBuildings(BuildingLocation from, BuildingLocation to)
        {
            // Failed searches are stored too, so a missing route is not searched again until a
            // cache clear removes it.
            if (!Cache.TryGetValue((from, to), out var result))
            {
                // Seeds every cell of the from building; for example, a 2 by 3 building at (10, 4)
                // gives six cells, x 10 to 11 and y 4 to 6.
                var footprint = Enumerable.Range(0, from.xSize)
                    .SelectMany(x => Enumerable.Range(0, from.ySize).Select(y => new Position3D(from.x + x, from.y + y)));
                result = Search(footprint, from, to, null);
                // Keys are ordered, so the route back from the to building is computed and cached
                // on its own.
                Cache[(from, to)] = result;
            }

            return result.HasPositions();
        }

        /// <summary>
        /// Only for a pair HasOrCalculatePathBetweenBuildings has answered.
        /// </summary>
        public static int GetPathLengthBetweenBuildings(BuildingLocation from, BuildingLocation to)
        {
            // The Dictionary indexer throws KeyNotFoundException for a pair that was never
            // computed or has since been removed.
            return Cache[(from, to)].PathLength();
        }

        public static bool HasPathBetweenUnitAndBuilding(Position3D unitPosition, BuildingLocation building)
        {
            // No start building is given, so after the unit's cell only road cells are walkable;
            // the result is not cached.
            return Search(new[] { unitPosition }, null, building, null).HasPositions();
        }

        public static bool HasPathBetweenAnyRecreationAreaAndBuilding(GridBuilder.GridObject building)
        {
            var target = ToLocation(building);
            // Any stops at the first reachable area, and every pair it queries is cached along the
            // way.
            return MonoSingleton<RecreationAreaManager>.Instance.GetRecreationAreaGridObjects()
                .Any(recreationArea => HasOrCalculatePathBetweenBuildings(ToLocation(recreationArea), target));
        }

        public static void ClearCache()
        {
            Cache.Clear();
        }

        /// <summary>
        /// A new road can only open routes, so only the failed ones are forgotten.
        /// </summary>
        public static void ClearCacheForInvalidRoutes()
        {
            RemoveFromCache(pair => !pair.Value.HasPositions());
        }

        public static void ClearCacheForValidRoutes(List<int2> deletedRoads)
        {
            // Only successful routes that pass through a deleted road cell are dropped; failed
            // routes and routes that avoid every deleted cell are kept.
            RemoveFromCache(pair => pair.Value.ContainsAnyOfPositions(deletedRoads));
        }

        public static void RemoveBuildingFromCache(GridBuilder.GridObject gridObject)
        {
            // Drops each route that starts or ends at the building, in either direction.
            RemoveFromCache(pair => IsAt(pair.Key.Item1, gridObject) || IsAt(pair.Key.Item2, gridObject));
        }

        private static PathResult Search(IEnumerable<Position3D> starts, BuildingLocation? startBuilding, BuildingLocation target, HashSet<int> assessed)
        {
            var spaceMap = MonoSingleton<SpaceMap>.Instance;
            var result = new PathResult();
            result.Initialize();

            // Every step costs the same, so the heap hands out nodes in order of distance walked.
            var heap = new PathNodeHeap();
            // Every start cell is seeded, so the route begins at whichever one leads to the target
            // first.
            foreach (var start in starts)
            {
                heap.AddNode(new PathNode(spaceMap.CalculateIndex(start), start));
            }

            while (heap.Length() > 0)
            {
                var node = heap.RemoveFirstNode();
                // The node's height serves both the target test and the step limit for its
                // neighbours.
                var height = GetHeight(node.position, startBuilding);
                // The first node popped next to the target at its own height ends the search; by
                // the heap's order, no shorter route exists.
                if (target.IsNextTo(node.position.x, node.position.y, height))
                {
                    // Walks back along the cameFromNodeIndex links from the reached node,
                    // inserting each position into the result.
                    for (var current = node; ; current = heap.GetNode(current.cameFromNodeIndex))
                    {
                        result.InsertPosition(current.position);
                        // The loop has no condition of its own and ends here, at the first node
                        // whose link is negative.
                        if (current.cameFromNodeIndex < 0) return result;
                    }
                }

                foreach (var direction in Directions)
                {
                    var next = new Position3D(node.position.x + direction.x, node.position.y + direction.y);
                    // A neighbour is skipped when it is off the map, when it is neither a road nor
                    // inside the start building, or when its height differs by more than one; from
                    // height 3, heights 2 to 4 pass and 5 fails.
                    if (!spaceMap.WithinBounds(next) || !(spaceMap.ContainsRoad(next) || IsInside(startBuilding, next)) ||
                        Math.Abs(GetHeight(next, startBuilding) - height) > 1) continue;

                    var nextNode = new PathNode(spaceMap.CalculateIndex(next), next)
                    {
                        gCost = node.gCost + 1,
                        cameFromNodeIndex = node.index
                    };
                    heap.AddNode(nextNode);
                    // Every pushed neighbour is recorded, not only the nodes that get expanded;
                    // the static searches pass null and record nothing.
                    assessed?.Add(nextNode.index);
                }
            }

            // Reached only when the heap runs dry without touching the target; nothing has been
            // inserted, and callers test for that with HasPositions.
            return result;
        }

        private static int GetHeight(Position3D position, BuildingLocation? building)
        {
            // Cells of the start building take its stored height, whatever road or terrain lies
            // under them.
            if (IsInside(building, position)) return building.Value.height;

            var roadHeight = MonoSingleton<SpaceMap>.Instance.GetHeightForRoad(position);
            // When GetHeightForRoad gives a negative value, the terrain height is used, raised to
            // at least sea height so water counts as level with the sea; terrain 1 with a sea
            // height of 4 gives 4.
            return roadHeight >= 0
                ? roadHeight
                : Math.Max(WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, position.x, position.y), WorldDataHelper.seaHeight);
        }

        private static bool IsInside(BuildingLocation? building, Position3D position)
        {
            // False for null; the bounds are half-open, so a 3-wide building at x 5 covers x 5, 6
            // and 7.
            return building is { } b && position.x >= b.x && position.x < b.x + b.xSize && position.y >= b.y && position.y < b.y + b.ySize;
        }

        private static BuildingLocation ToLocation(GridBuilder.GridObject gridObject)
        {
            // Height is read from the terrain at the start corner and, unlike GetHeight, not
            // raised to sea height.
            var height = WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, gridObject.StartX, gridObject.StartZ);
            return new BuildingLocation(gridObject.StartX, gridObject.StartZ, gridObject.Width, gridObject.Height, height);
        }

        private static bool IsAt(BuildingLocation location, GridBuilder.GridObject gridObject)
        {
            // Matches by start corner alone; size and height are not compared.
            return location.x == gridObject.StartX && location.y == gridObject.StartZ;
        }

        private static void RemoveFromCache(Func<KeyValuePair<(BuildingLocation, BuildingLocation), PathResult>, bool> predicate)
        {
            // ToList collects the keys first, because removing from a Dictionary while enumerating
            // it throws.
            foreach (var key in Cache.Where(predicate).Select(pair => pair.Key).ToList())
            {
                Cache.Remove(key);
            }
        }
    }
}
