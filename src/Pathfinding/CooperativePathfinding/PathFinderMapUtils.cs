/*
 * Keeps SpaceMap and SpaceTimeMap in step when road tiles are added, changed or removed, applying
 * each change to both singletons in turn. Walkability comes from the building on that grid cell: a
 * cell with no building, or whose definition is not a BuildingDefinition, is walkable. Otherwise
 * the definition's WalkableOnRoad flag decides.
 */
using RensaTro;
using RensaTro.GridMap.Scripts;

namespace Pathfinding.CooperativePathfinding
{
    public static class PathFinderMapUtils
    {
        public static void AddRoadToSpaceAndTimeMaps(int x, int y, int height, int maxUnits)
        {
            var building = GridManager.GridBuilder.grid.GetGridObjectBuilding(x, y);
            var buildingDefinition = building?.GridTypeDefinition as BuildingDefinition;
            
            // A null building and a failed cast both leave buildingDefinition null, which makes
            // the road walkable.
            var isWalkable = buildingDefinition == null || buildingDefinition.WalkableOnRoad;
            
            SpaceMap.Instance.AddRoadToWorldMap(x, y, height, isWalkable, maxUnits);
            SpaceTimeMap.Instance.AddRoadToWorldMap(x, y, height, isWalkable, maxUnits);
        }
        
        public static void UpdateRoadOnSpaceAndTimeMaps(int x, int y)
        {
            var building = GridManager.GridBuilder.grid.GetGridObjectBuilding(x, y);
            var buildingDefinition = building?.GridTypeDefinition as BuildingDefinition;
            
            var isWalkable = buildingDefinition == null || buildingDefinition.WalkableOnRoad;
            
            SpaceMap.Instance.UpdateRoadOnWorldMap(x, y, isWalkable);
            SpaceTimeMap.Instance.UpdateRoadOnWorldMap(x, y, isWalkable);

            // A road that becomes blocked raises the deleted event with its coordinates, so
            // listeners treat it like a removed road even though its cell stays in both maps.
            if (isWalkable)
            {
                EventManager.Instance.CallRoadPlacedEvent();
            }
            else
            {
                EventManager.Instance.CallRoadDeletedEvent(x,y);
            }
        }
        
        /// <summary>
        /// Unlike an update, removal raises no road event.
        /// </summary>
        public static void RemoveRoadFromSpaceAndTimeMaps(int x, int y)
        {
            SpaceMap.Instance.RemoveRoadFromWorldMap(x,y);
            SpaceTimeMap.Instance.RemoveRoadFromWorldMap(x,y);
        }
    }
}
