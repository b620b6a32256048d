/*
 * Places the bazaar building. Candidate chunks are those within the serialized chunk-distance band
 * around spawn, with the lowest ones listed first. Each candidate column is then scored by how
 * level and free the ground under and around the footprint is. Only spots reachable from a
 * reserved recreation area, when there is one, qualify. The chosen spot is flattened to its own
 * height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Enums;
using Pathfinding.CooperativePathfinding;
using UnityEngine;
using Utils;

namespace WorldGeneration.PostProcessing
{
    public class BazaarBuildingPositionHelper : ShipmentBuildingPositionHelper
    {
        protected override List<ChunkData> SelectViableChunks(IEnumerable<ChunkData> chunks)
        {
            var chunksToSpawnIn = chunks
                .Where(data => BuildingPositionUtils.IsPositionWithinDistanceBoundsOfSpawn(SpawnPosition, data.worldPosition, minimumChunkDistanceFromSpawn, maximumChunkDistanceFromSpawn))
                .OrderBy(data => data.lowestHeight);
            return chunksToSpawnIn.ToList();
        }

        protected override Dictionary<Tuple<Vector3Int?, Facing>, int> FindSuitablePositionsOnHeightMap()
        {
            var valuesDictionary = new Dictionary<Tuple<Vector3Int?, Facing>, int>();
            // At least half of the full neighbour ring, which holds 2*(Width + Height) cells, must
            // be level with the footprint.
            var minimumValidNeighbours = building.Width + building.Height;
            foreach (var position in PossiblePositions)
            {
                var height = WorldDataHelper.GetHeightForGlobalPosition(World, position);
                if(height < WorldDataHelper.seaHeight) continue;

                var foundValidPositionForBuilding = true;
                for (var x = 0; x < building.Width; x++)
                {
                    for (var z = 0; z < building.Height; z++)
                    {
                        var itemPos = position.AddXY(x,z);
                        // The conflict check uses the default facing. It runs from each footprint
                        // cell, so the space needed beyond that cell is tested too.
                        if (ConflictsWithReservedBuildings(itemPos))
                        {
                            foundValidPositionForBuilding = false;
                        }
                        else
                        {
                            // Every footprint cell must match the anchor column's height, so no
                            // levelling is needed under the building.
                            foundValidPositionForBuilding = WorldDataHelper.GetHeightForGlobalPosition(World, itemPos) == height;
                        }

                        if (!foundValidPositionForBuilding) break;
                    }

                    if (!foundValidPositionForBuilding) break;
                }

                if (!foundValidPositionForBuilding) continue;

                var validNeighbours = CountValidNeighboursNextToBuilding(position, new Vector2Int(building.Width, building.Height), height);
                if (validNeighbours < minimumValidNeighbours) continue;

                var recreationArea = ReservedBuildings.FirstOrDefault(x => x.isRecreationArea);
                if (recreationArea != null)
                {
                    // When a recreation area exists, the spot must be connected to it.
                    if (!ValidWorldPathFinder.ArePositionsConnected(recreationArea.position.x, recreationArea.position.z, position.x, position.y))
                    {
                        continue;
                    }
                }

                // The neighbour count is the weight, so spots with more level surroundings are
                // picked more often. The facing is always Backward.
                valuesDictionary.Add(new Tuple<Vector3Int?, Facing>(new Vector3Int(position.x,height,position.y), Facing.Backward), validNeighbours);
            }
            return valuesDictionary;
        }

        protected override void TerraformForBuilding(Vector3Int positionBuilding, Facing facing)
        {
            var buildingSize = BuildingPositionUtils.MapBuildingToFacing(building.Width, building.Height, facing);
            
            // Flattens the rotated footprint to the building's own y.
            var terraformData = TerraformHelper
                .TerraformData(positionBuilding, buildingSize, positionBuilding.y);

            TerraformHelper.RecalculateForChunks(terraformData);
        }
    }
}
