/*
 * Chooses and prepares harbor sites for the shipment placement base class. Chunks are kept only
 * within the spawn distance bounds, and each candidate position is then checked over its footprint
 * and the one-column ring around it. Accepted sites are keyed by position and facing, valued by
 * their count of neighbouring water columns. TerraformForBuilding levels the footprint, sized for
 * the facing, to the site's height.
 */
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
    /// Places the harbor on the coast: flat land at sea height with water beside it, within the spawn
    /// distance bounds.
    /// </summary>
    public class HarborBuildingPositionHelper : ShipmentBuildingPositionHelper
    {
        protected override List<ChunkData> SelectViableChunks(IEnumerable<ChunkData> chunks)
        {
            return chunks
                .Where(data => BuildingPositionUtils.IsPositionWithinDistanceBoundsOfSpawn(SpawnPosition, data.worldPosition, minimumChunkDistanceFromSpawn, maximumChunkDistanceFromSpawn))
                .ToList();
        }

        /// <summary>
        /// A spot's footprint is free and level at sea height, it reaches the recreation area over land, and the
        /// columns of water around it are its weight.
        /// </summary>
        protected override Dictionary<Tuple<Vector3Int?, Facing>, int> FindSuitablePositionsOnHeightMap()
        {
            var foundPositions = new Dictionary<Tuple<Vector3Int?, Facing>, int>();
            var recreationArea = ReservedBuildings.FirstOrDefault(x => x.isRecreationArea);

            foreach (var position in PossiblePositions)
            {
                var height = WorldDataHelper.GetHeightForGlobalPosition(World, position);
                if (height != WorldDataHelper.seaHeight || ConflictsWithReservedBuildings(position)) continue;

                var level = true;
                var water = 0;
                // The loops cover the footprint plus a one-column border, corners included: a 2 by
                // 3 building checks 4 by 5 = 20 columns, 6 inside and 14 around, and they stop at
                // the first uneven inside column.
                for (var x = -1; x <= building.Width && level; x++)
                {
                    for (var z = -1; z <= building.Height && level; z++)
                    {
                        var columnHeight = WorldDataHelper.GetHeightForGlobalPosition(World, position.AddXY(x, z));
                        var inside = x >= 0 && x < building.Width && z >= 0 && z < building.Height;
                        // Inside columns must all match the site height; border columns count as
                        // water only from 0 up to just below sea height.
                        if (inside) level = columnHeight == height;
                        else if (columnHeight >= 0 && columnHeight < WorldDataHelper.seaHeight) water++;
                    }
                }

                if (!level || water == 0) continue;
                // The candidate's y is its world z, compared against the recreation area's x and
                // z; with no recreation area reserved the check is skipped.
                if (recreationArea != null && !ValidWorldPathFinder.ArePositionsConnected(recreationArea.position.x, recreationArea.position.z, position.x, position.y)) continue;

                // Every site is stored facing Backward, at the sea height checked above.
                foundPositions.Add(Tuple.Create<Vector3Int?, Facing>(position.ToVector3Int(height), Facing.Backward), water);
            }

            return foundPositions;
        }

        protected override void TerraformForBuilding(Vector3Int positionBuilding, Facing facing)
        {
            var size = BuildingPositionUtils.MapBuildingToFacing(building.Width, building.Height, facing);
            TerraformHelper.RecalculateForChunks(TerraformHelper.TerraformData(positionBuilding, size, positionBuilding.y));
        }
    }
}
