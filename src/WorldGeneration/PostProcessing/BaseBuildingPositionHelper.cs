/*
 * Abstract base for finding, levelling and reserving a spot for one building definition.
 * `Initialize` must run first: it seeds the random generator, fetches the world, and fills
 * `PossiblePositions` with every column of the chunks the subclass accepts in
 * `SelectViableChunks`. `TryAndLocatePosition` takes a weighted random pick from the subclass's
 * `FindSuitablePositionsOnHeightMap`, falling back to a random spot near spawn if there is none.
 * It then terraforms through the subclass, appends the footprint to `ReservedBuildings` and
 * returns a grid preset. The reservation list is kept by reference, so a caller passing the same
 * list to several helpers lets later placements avoid earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using static RensaTro.GridMap.Scripts.GridBuilder;
using Pathfinding.CooperativePathfinding;
using UnityEngine;
using Utils;

namespace WorldGeneration.PostProcessing
{
    public abstract class BaseBuildingPositionHelper : MonoBehaviour
    {
        [SerializeField] public BuildingDefinition building;

        /// <summary>
        /// Free margin in cells kept around each reserved footprint by
        /// `ConflictsWithReservedBuildings`.
        /// </summary>
        internal const int MINIMUM_SPACE_BETWEEN_BUILDINGS = 3;

        internal World World;
        internal Vector3Int SpawnPosition;

        internal List<Vector2Int> PossiblePositions;
        internal List<ReservedBuildingData> ReservedBuildings;

        private System.Random _random;

        protected abstract List<ChunkData> SelectViableChunks(IEnumerable<ChunkData> chunks);
        /// <summary>
        /// Keys are candidate positions (x, height, z) with a facing; values are selection weights.
        /// </summary>
        protected abstract Dictionary<Tuple<Vector3Int?, Facing>, int> FindSuitablePositionsOnHeightMap();

        protected abstract void TerraformForBuilding(Vector3Int positionBuilding, Facing facing);

        
        public void Initialize(Vector3Int spawnPosition = default, List<ReservedBuildingData> reservedBuildings = null)
        {
            // Uses the hash of the configured seed, or of a fixed string when no seed is set, so
            // repeated generation with the same seed picks the same positions.
            _random = new System.Random((MonoSingleton<GameOptionsManager>.Instance.Options.Seed?.GetHashCode() ?? "SELVOVAN".GetHashCode()));
            World = MonoSingleton<World>.Instance;
            SpawnPosition = spawnPosition;
            ReservedBuildings = reservedBuildings ?? new List<ReservedBuildingData>();

            var chunksToSpawnIn = SelectViableChunks(WorldDataHelper.GetAllChunksWithinBounds(World).ToList());

            PossiblePositions = WorldDataHelper.AggregatePossiblePositionsForChunks(chunksToSpawnIn);
        }

        public GridObjectPreset TryAndLocatePosition()
        {
            var result = RandomUtils.GetRandomFromDictionaryWithWeight(FindSuitablePositionsOnHeightMap(), _random);

            var failedToFind = false;
            // Covers both no weighted pick and a pick whose position is null.
            if (result == null || result.Item1 == null)
            {
                Debug.LogWarning($"Failed finding a suitable position for {building.Name}!");
                result = GetRandomizedDefaultPosition();
                failedToFind = true;
                if (result == null) return null;
            }

            var (positionBuilding, facing) = result;
            
            // A fallback spot may not be reachable, so a path is terraformed to it from the
            // recreation area first. The recreation area itself is exempt.
            if (failedToFind && building.BuildingTypeId != (long)BuildingType.RecreationArea)
            {
                TerraformPathFromRecreationArea(positionBuilding.Value);
            }
            
            TerraformForBuilding(positionBuilding.Value, facing);

            // Stores the unrotated width and height together with the facing. Readers rotate them
            // through `MapBuildingToFacing`.
            ReservedBuildings.Add(new ReservedBuildingData(positionBuilding.Value, building.Width, building.Height, facing, building.BuildingTypeId == (long)BuildingType.RecreationArea));
            return new GridObjectPreset(Guid.NewGuid(), positionBuilding.Value.x, positionBuilding.Value.z,
                SelectionType.Building, building.BuildingTypeId, 0, false, false, null,
                facing);
        }

        private Tuple<Vector3Int?, Facing> GetRandomizedDefaultPosition()
        {
            Vector2Int possiblePosition;
            int height;
            int failSafe = 0;
            do
            {
                failSafe++;
                // `Next(51)` yields 0 to 50, so the offset covers -25 to 25 per axis. Negative
                // results are then clamped to 0.
                var randomX = _random.Next(51) - 25;
                var randomZ = _random.Next(51) - 25;

                possiblePosition = new Vector2Int(Math.Max(SpawnPosition.x + randomX, 0), Math.Max(SpawnPosition.z + randomZ,0));
                height = WorldDataHelper.GetHeightForGlobalPosition(World, possiblePosition);
                // Retries until a spot is free and at or above sea level. After 100 misses it
                // takes the spawn column itself and leaves the loop regardless.
                if (failSafe <= 100) continue;
                
                possiblePosition = new Vector2Int(SpawnPosition.x, SpawnPosition.z);
                height = WorldDataHelper.GetHeightForGlobalPosition(World, possiblePosition);
                break;
            } while (ConflictsWithReservedBuildings(possiblePosition) || height < WorldDataHelper.seaHeight);

            // Slides right in steps of 5 until there is no conflict. Stepping onto a column
            // without chunk data (height -1) jumps back 50 in x and ahead 10 in z. If that leaves
            // the map, z resets to 0.
            while (ConflictsWithReservedBuildings(possiblePosition))
            {
                possiblePosition = possiblePosition.AddX(5);
                height = WorldDataHelper.GetHeightForGlobalPosition(World, possiblePosition);
                if (height == -1)
                {
                    possiblePosition = possiblePosition.SubtractX(50);
                    possiblePosition = possiblePosition.AddY(10);
                    if (!WorldDataHelper.IsPositionWithinBounds(World, possiblePosition.x, possiblePosition.y))
                    {
                        possiblePosition = new Vector2Int(possiblePosition.x, 0);
                    }
                }
            }

            // Under-water columns are raised to sea level for the returned y.
            if (height < WorldDataHelper.seaHeight)
            {
                height = WorldDataHelper.seaHeight;
            }
            return new Tuple<Vector3Int?, Facing> (possiblePosition.ToVector3Int().AddY(height), Facing.Backward);
        }

        private void TerraformPathFromRecreationArea(Vector3Int target)
        {
            // Only the first recreation area found is used. Without one, no path is made.
            var recreationArea = ReservedBuildings.FirstOrDefault(x => x.isRecreationArea);
            if (recreationArea == null) return;

            var path = ValidWorldPathFinder.GetStraightWaterPathBetweenTwoPositions(recreationArea.position.ToVector2Int(), target.ToVector2Int());

            if (!path.Any()) return;

            // The straight water path is flattened at sea level.
            var terraformData = TerraformHelper.TerraformData(path, WorldDataHelper.seaHeight);
            TerraformHelper.RecalculateForChunks(terraformData);
        }


        /// <summary>
        /// Distances are measured in chunks between chunk indices; see
        /// `IsPositionWithinDistanceBoundsOfSpawn`.
        /// </summary>
        [Header("For Shipment Buildings only")]
        [SerializeField] public int minimumChunkDistanceFromSpawn = 2;
        [SerializeField] public int maximumChunkDistanceFromSpawn = 3;


        internal bool ConflictsWithReservedBuildings(Vector2Int position, Facing facing = Facing.Backward)
        {
            // With nothing reserved, this returns false at once, and even the map-bounds check
            // below is skipped.
            if (ReservedBuildings.Count == 0) return false;

            var size = BuildingPositionUtils.MapBuildingToFacing(building.Width, building.Height, facing);
            // Checks every cell of the footprint rotated to the facing; `position.y` is the world
            // z.
            for (var x = position.x; x < position.x + size.x; x++)
            {
                for (var y = position.y; y < position.y + size.y; y++)
                {
                    
                    // Any footprint cell outside the playable map counts as a conflict.
                    if (!WorldDataHelper.IsPositionWithinBounds(World, x, y)) return true;

                    foreach (var reservedBuilding in ReservedBuildings)
                    {
                        var reservedBuildingSize = BuildingPositionUtils.MapBuildingToFacing(reservedBuilding.width, reservedBuilding.height, reservedBuilding.facing);
                        // Each reservation is grown by 3 cells on every side. A building at x 10
                        // with rotated width 4 blocks x 7 to 16, since the upper bound 17 is
                        // exclusive.
                        var minimumX = reservedBuilding.position.x - MINIMUM_SPACE_BETWEEN_BUILDINGS;
                        var maximumX = reservedBuilding.position.x + reservedBuildingSize.x + MINIMUM_SPACE_BETWEEN_BUILDINGS;
                        var minimumZ = reservedBuilding.position.z - MINIMUM_SPACE_BETWEEN_BUILDINGS;
                        var maximumZ = reservedBuilding.position.z + reservedBuildingSize.y + MINIMUM_SPACE_BETWEEN_BUILDINGS;
                        
                        if (x >= minimumX && x < maximumX && y >= minimumZ && y < maximumZ)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Counts the cells in the one-cell ring along the four sides, without corners, whose
        /// height equals `height`, so the maximum is 2*(width + height). Columns without chunk data
        /// read -1 and normally fail the match.
        /// </summary>
        internal int CountValidNeighboursNextToBuilding(Vector2Int position, Vector2Int size, int height)
        {
            var validNeighbours = 0;
            for (var x = position.x; x < (position.x + size.x); x++)
            {
                var current = new Vector2Int(x, position.y + size.y);
                if (WorldDataHelper.GetHeightForGlobalPosition(World, current) == height) validNeighbours += 1;

                current = new Vector2Int(x, position.y - 1);
                if (WorldDataHelper.GetHeightForGlobalPosition(World, current) == height) validNeighbours += 1;
            }

            for (var y = position.y; y < (position.y + size.y); y++)
            {
                var current = new Vector2Int(position.x + size.x, y);
                if (WorldDataHelper.GetHeightForGlobalPosition(World, current) == height) validNeighbours += 1;

                current = new Vector2Int(position.x - 1, y);
                if (WorldDataHelper.GetHeightForGlobalPosition(World, current) == height) validNeighbours += 1;
            }

            return validNeighbours;
        }
    }
}
