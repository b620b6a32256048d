/*
 * Stores road cells for a flat width-by-height grid with no time axis. Each cell is indexed row by
 * row as x + width*y, and a second dictionary holds road heights under the same index. Initialize
 * resets both dictionaries and can preload cells, but preloaded cells get no heightMap entry. Add,
 * remove and Clear change both dictionaries together. An update changes only the walkability of a
 * cell that already exists.
 */
using System;
using System.Collections.Generic;

namespace Pathfinding.CooperativePathfinding
{
    public class SpaceMap : PathFinderMap<SpaceMap>
    {
        public Dictionary<int, float> heightMap;

        /// <summary>
        /// Here height is the grid's y dimension, not a terrain level. When null data is passed,
        /// both maps stay empty, and a later entry with the same index overwrites an earlier one.
        /// </summary>
        public void Initialize(int width, int height, IEnumerable<PositionData> data)
        {
            Initialize(new Size3D(width, height));
            
            worldMap = new Dictionary<int, PositionData>();
            heightMap = new Dictionary<int, float>();
            
            if (data == null)
            {
                return;
            }

            foreach (var positionData in data)
            {
                worldMap[CalculateIndex(new Position3D(positionData.x, positionData.y))] = positionData;
            }
        }

        public override void AddRoadToWorldMap(int x, int y, int height, bool isWalkable, int maxUnits)
        {
            var index = CalculateIndex(new Position3D(x, y));
            // Dictionary.Add throws if the cell already holds a road. Because worldMap is added to
            // first, that throw happens before heightMap is touched.
            worldMap.Add(index, new PositionData(x, y, isWalkable, height, maxUnits));
            heightMap.Add(index, height);
        }

        public override void UpdateRoadOnWorldMap(int x, int y, bool isWalkable)
        {
            var index = CalculateIndex(new Position3D(x, y));
            
            // A cell with no road is left absent instead of being created.
            if (!worldMap.ContainsKey(index))
            {
                return;
            }

            worldMap[index].isWalkable = isWalkable;
        }

        public override void RemoveRoadFromWorldMap(int x, int y)
        {
            var index = CalculateIndex(new Position3D(x, y));
            
            // Removing a cell that has no road does nothing in either dictionary.
            worldMap.Remove(index);
            heightMap.Remove(index);
        }

        public override void Clear()
        {
            // Road tiles and their heights are cleared together.
            worldMap.Clear();
            heightMap.Clear();
        }

        /// <summary>
        /// Example: with width 10, cell (3,2) gives 3 + 10*2 = 23. Nothing is checked here, so
        /// (10,0) yields 10, the same index as (0,1). The base methods therefore call WithinBounds
        /// first.
        /// </summary>
        public override int CalculateIndex(Position3D position)
        {
            return position.x + worldSize.xSize * position.y;
        }

        public override bool WithinBounds(Position3D position)
        {
            return position.x >= 0 && position.x < worldSize.xSize &&
                   position.y >= 0 && position.y < worldSize.ySize;
        }

        /// <summary>
        /// A road cell marked unwalkable reports false, the same as an empty cell.
        /// </summary>
        public bool ContainsRoad(Position3D position)
        {
            var index = CalculateIndex(position);
            return worldMap.ContainsKey(index) && worldMap[index].isWalkable;
        }

        public int GetHeightForRoad(Position3D position)
        {
            var index = CalculateIndex(position);

            // A return of -1 means there is no walkable road at this position.
            if (!ContainsRoad(position) || !worldMap.ContainsKey(index))
            {
                return -1;
            }

            // Heights below WorldDataHelper.seaHeight are raised to it. For instance, if seaHeight
            // were 2, a road at height 0 would report 2.
            return Math.Max(worldMap[index].height, WorldDataHelper.seaHeight);
        }
    }
}
