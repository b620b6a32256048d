using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding.CooperativePathfinding;
using RensaTro.Enums;
using UnityEngine;
using Utils;

namespace WorldGeneration.PostProcessing
{
    /// <summary>
    /// Places the starting buildings, the recreation area first, on flat ground in and around the
    /// flattest chunk away from the map border. Initialize sets SpawnPosition to that chunk's centre.
    /// </summary>
    public class BuildingStartingPositionHelper : BaseBuildingPositionHelper
    {
        protected override List<ChunkData> SelectViableChunks(IEnumerable<ChunkData> chunks)
        {
            var flattestChunk = WorldDataHelper.GetFlattestChunkNotOnBorder(World);
            SpawnPosition = flattestChunk.worldPosition.AddXZ(flattestChunk.chunkSize / 2, flattestChunk.chunkSize / 2);

            return chunks
                .Where(data => BuildingPositionUtils.IsPositionWithinDistanceBoundsOfSpawn(SpawnPosition, data.worldPosition, 0, 1))
                .ToList();
        }

        /// <summary>
        /// A spot needs a free footprint level with its corner, at least Width + Height level
        /// neighbours, and a connection to the recreation area once that is placed. The neighbour
        /// count is the weight.
        /// </summary>
        protected override Dictionary<Tuple<Vector3Int?, Facing>, int> FindSuitablePositionsOnHeightMap()
        {
            var foundPositions = new Dictionary<Tuple<Vector3Int?, Facing>, int>();
            var recreationArea = ReservedBuildings.FirstOrDefault(x => x.isRecreationArea);

            foreach (var position in PossiblePositions)
            {
                var height = WorldDataHelper.GetHeightForGlobalPosition(World, position);
                if (height < WorldDataHelper.seaHeight || ConflictsWithReservedBuildings(position) || !IsLevel(position, height)) continue;

                var validNeighbours = CountValidNeighboursNextToBuilding(position, new Vector2Int(building.Width, building.Height), height);
                if (validNeighbours < building.Width + building.Height) continue;

                if (recreationArea != null && !ValidWorldPathFinder.ArePositionsConnected(recreationArea.position.x, recreationArea.position.z, position.x, position.y)) continue;

                foundPositions.Add(Tuple.Create<Vector3Int?, Facing>(position.ToVector3Int(height), Facing.Backward), validNeighbours);
            }

            return foundPositions;
        }

        protected override void TerraformForBuilding(Vector3Int positionBuilding, Facing facing)
        {
            var size = BuildingPositionUtils.MapBuildingToFacing(building.Width, building.Height, facing);
            TerraformHelper.RecalculateForChunks(TerraformHelper.TerraformData(positionBuilding, size, positionBuilding.y));
        }

        private bool IsLevel(Vector2Int position, int height)
        {
            for (var x = 0; x < building.Width; x++)
            {
                for (var z = 0; z < building.Height; z++)
                {
                    if (WorldDataHelper.GetHeightForGlobalPosition(World, position.AddXY(x, z)) != height) return false;
                }
            }

            return true;
        }
    }
}
