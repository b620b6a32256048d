/*
 * Finds a place for a gondola building. Chunks are kept if they lie within the distance band
 * around spawn and are ordered from lowest first. A position qualifies when its origin is not
 * below sea height and its whole footprint is unreserved and level with the origin. It also needs
 * enough valid neighbours and, when a recreation area exists, a path connection to it. Each
 * qualifying position maps to its neighbour count, and the chosen spot is flattened to its own
 * height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using RensaTro.Enums;
using Pathfinding.CooperativePathfinding;
using UnityEngine;
using Utils;
using Vector2Int = UnityEngine.Vector2Int;
using Vector3Int = UnityEngine.Vector3Int;

namespace WorldGeneration.PostProcessing
{
    public class GondolaBuildingPositionHelper : ShipmentBuildingPositionHelper
    {
        protected override List<ChunkData> SelectViableChunks(IEnumerable<ChunkData> chunks)
        {
            return chunks
                .Where(data =>
                    BuildingPositionUtils.IsPositionWithinDistanceBoundsOfSpawn(
                        SpawnPosition,
                        data.worldPosition,
                        minimumChunkDistanceFromSpawn,
                        maximumChunkDistanceFromSpawn)
                )
                .OrderBy(data => data.lowestHeight)
                .ToList();
        }

        protected override Dictionary<Tuple<Vector3Int?, Facing>, int> FindSuitablePositionsOnHeightMap()
        {
            var foundPositions = new Dictionary<Tuple<Vector3Int?, Facing>, int>();
            // A footprint needs at least width plus height valid neighbours, so a 3 by 2 building
            // needs 5.
            var minimumWidthHeightSum = building.Width + building.Height;

            foreach (var position in PossiblePositions)
            {
                var height = WorldDataHelper.GetHeightForGlobalPosition(World, position);
                if (height < WorldDataHelper.seaHeight) continue;
                var suitable = true;
                for (int x = 0; x < building.Width; x++)
                {
                    for (int y = 0; y < building.Height; y++)
                    {
                        // The y of each possible position is used as the world z, as the
                        // connectivity check and the stored Vector3Int below show.
                        var currentPosition = position.AddXY(x, y);
                        if (ConflictsWithReservedBuildings(currentPosition))
                        {
                            suitable = false;
                        }
                        else
                        {
                            suitable = WorldDataHelper.GetHeightForGlobalPosition(World, currentPosition) == height;    
                        }
                    
                        if (!suitable) break;
                    }
                    
                    if (!suitable) break;
                }

                if (!suitable) continue;
                var validNeighbours = CountValidNeighboursNextToBuilding(position, new Vector2Int(building.Width, building.Height), height);
                if (validNeighbours < minimumWidthHeightSum) continue;

                var recreationArea = ReservedBuildings.FirstOrDefault(x => x.isRecreationArea);
                // Skipped when there is no reserved recreation area, so positions then need no
                // connection.
                if(recreationArea != null && !ValidWorldPathFinder.ArePositionsConnected(recreationArea.position.x, recreationArea.position.z, position.x, position.y)) continue;
                
                // Every result faces North, and its value is the neighbour count.
                foundPositions.Add(Tuple.Create<Vector3Int?, Facing>(new Vector3Int(position.x, height, position.y), Facing.North), validNeighbours);
            }
            
            return foundPositions;
        }

        protected override void TerraformForBuilding(Vector3Int positionBuilding, Facing facing)
        {
            // Levels the footprint, sized for the facing, to the building's own height.
            var size = BuildingPositionUtils.MapBuildingToFacing(building.Width, building.Height, facing);
            TerraformHelper.RecalculateForChunks(TerraformHelper.TerraformData(positionBuilding, size, positionBuilding.y));
        }
    }
}
