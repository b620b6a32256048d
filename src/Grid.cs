/*
 * Holds a fixed width-by-height map of cells in two parallel layers, buildings and roads, so a
 * road and a building can share a cell. Both layers start with a factory-made object per cell.
 * SetGridObject sends road definitions to the road layer and everything else to the building
 * layer. Indexed access is bounds-checked, giving false or null outside the grid.
 */
using System;
using System.Linq;
using RensaTro;
using static RensaTro.GridMap.Scripts.GridBuilder;
using UnityEngine;
using ModCore;
using Pathfinding.CooperativePathfinding;

public class Grid
{
    public event EventHandler<OnGridObjectChangedEventArgs> OnGridObjectChanged;
    public class OnGridObjectChangedEventArgs : EventArgs
    {
        public int x;
        public int z;
    }

    private int width;
    private int height;
    private float cellSize;
    private GridObject[,] gridArrayBuildings;
    private GridObject[,] gridArrayRoads;
    private Vector3 originPosition;


    public Grid(int width, int height, float cellSize, Vector3 originPosition, Func<Grid, int, int, GridObject> createGridObject)
    {
        this.width = width;
        this.height = height;
        this.cellSize = cellSize;
        this.originPosition = originPosition;
        
        this.gridArrayBuildings = new GridObject[width, height];
        this.gridArrayRoads = new GridObject[width, height];

        for (int x = 0; x < gridArrayBuildings.GetLength(0); x++)
        {
            for (int z = 0; z < gridArrayBuildings.GetLength(1); z++)
            {
                gridArrayBuildings[x, z] = createGridObject(this, x, z);
                gridArrayRoads[x, z] = createGridObject(this, x, z);
            }
        }
    }

    public Vector3 GetWorldPosition(int x, int z)
    {
        // Height is scaled by cellSize along with x and z. With cellSize 2, a zero origin and
        // terrain height 3 at cell (4, 5), CalculateHeight gives 3.5 and the result is (8, 7.02,
        // 10).
        return new Vector3(x, CalculateHeight(x, z) + 0.01f, z) * cellSize + originPosition;
    }

    private float CalculateHeight(int x, int z)
    {
        // Without a World instance the height is -1, so positions sit -0.99 times cellSize above
        // the origin.
        if(MonoSingleton<World>.Instance == null) return -1f;
        return WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, x, z) + 0.5f;
    }
    
    public void GetXZ(Vector3 worldPosition, out int x, out int z)
    {
        // Flooring keeps points before the origin negative. With cellSize 2, x 5.9 gives 2 and x
        // -0.1 gives -1, which the bounds checks then reject.
        x = Mathf.FloorToInt((worldPosition - originPosition).x / cellSize);
        z = Mathf.FloorToInt((worldPosition - originPosition).z / cellSize);
    }

    public void SetGridObject(int x, int z, GridObject value)
    {
        if (value.GridTypeDefinition is IRoadDefinition)
        {
            SetGridObjectRoad(x,z,value);
        }
        else
        {
            SetGridObjectBuilding(x,z,value);   
        }
    }

    public void SetGridObjectBuilding(int x, int z, GridObject value)
    {
        if (IsOutOfBounds(x, z)) return;

        gridArrayBuildings[x, z] = value;

        // When a road lies under this cell, the pathfinding space and time maps are refreshed so
        // they see the building change.
        if (GetGridObjectRoad(x, z)?.Instance != null)
        {
            PathFinderMapUtils.UpdateRoadOnSpaceAndTimeMaps(x, z);
        }
    }
    
    public void SetGridObjectRoad(int x, int z, GridObject value)
    {
        if (IsOutOfBounds(x, z)) return;

        gridArrayRoads[x, z] = value;
    }
    
    public bool HasGridObject(int x, int z)
    {
        if (IsOutOfBounds(x, z)) return false;
        return gridArrayBuildings[x, z].Instance != null || gridArrayRoads[x, z].Instance != null;
    }

    public bool CanPlaceGridObject(int x, int z, IGridTypeDefinition gridObjectType, Guid? buildingId = null)
    {
        if (IsOutOfBounds(x, z)) return false;

        // A road is blocked by an existing road and allowed on an empty cell. Otherwise the
        // building's PlaceableOnRoad flag decides.
        if (gridObjectType is IRoadDefinition)
        {
            // Can't place road as one position already has one, no matter what.
            if (gridArrayRoads[x, z].Instance != null)
            {
                return false;
            }
            
            // If no building is present, we can lay a road.
            if (gridArrayBuildings[x, z].Instance == null)
            {
                return true;
            }
            
            // Return whether the building allows a road to be placed on top of it.
            return ((IBuildingDefinition)gridArrayBuildings[x, z].GridTypeDefinition).PlaceableOnRoad;
        }
        
        // A building may be placed again over cells already holding the object with the same Id,
        // so its own footprint doesn't block it.
        if (gridArrayBuildings[x, z].Instance != null && buildingId != null && gridArrayBuildings[x, z].Id == buildingId)
        {
            return true;
        }
            
        // A building is blocked by any other building and allowed where no road lies. Over a road,
        // it is allowed only if its own definition is PlaceableOnRoad.
        if (gridArrayBuildings[x, z].Instance != null) return false;
        if (gridArrayRoads[x, z].Instance == null) return true;

        return ((IBuildingDefinition)gridObjectType).PlaceableOnRoad;
    }

    public GridObject GetGridObject(int x, int z)
    {
        if (IsOutOfBounds(x, z)) return null;
        
        // The building layer wins when both layers are occupied. Otherwise the road entry is
        // returned even if it holds no instance.
        return gridArrayBuildings[x, z].Instance != null ? gridArrayBuildings[x, z] : gridArrayRoads[x, z];
    }
    
    public GridObject GetGridObjectBuilding(int x, int z)
    {
        if (IsOutOfBounds(x, z)) return null;
        
        return gridArrayBuildings[x, z];
    }

    public GridObject GetGridObjectBuilding(Vector3 worldPosition)
    {
        GetXZ(worldPosition, out int x, out int z);
        return GetGridObjectBuilding(x, z);
    }
    
    public GridObject GetGridObjectRoad(int x, int z)
    {
        if (IsOutOfBounds(x, z)) return null;
        
        return gridArrayRoads[x, z];
    }
    
    public GridObject GetGridObjectRoad(Vector3 worldPosition)
    {
        GetXZ(worldPosition, out int x, out int z);
        return GetGridObjectRoad(x, z);
    }

    public System.Collections.Generic.IEnumerable<GridObject> GetAllGridObjectsBuildingsEnumerable()
    {
        // Walks every cell lazily when enumerated. Distinct yields an object stored in several
        // cells once, and entries without an instance are dropped.
        return Enumerable.Range(0, gridArrayBuildings.GetUpperBound(0) + 1).SelectMany(x => Enumerable.Range(0, gridArrayBuildings.GetUpperBound(1) + 1).Select(y => gridArrayBuildings[x, y])).Distinct().Where(x => x.Instance != null);
    }
    
    public System.Collections.Generic.IEnumerable<GridObject> GetAllGridObjectsRoadsEnumerable()
    {
        return Enumerable.Range(0, gridArrayRoads.GetUpperBound(0) + 1).SelectMany(x => Enumerable.Range(0, gridArrayRoads.GetUpperBound(1) + 1).Select(y => gridArrayRoads[x, y])).Distinct().Where(x => x.Instance != null);
    }
    
    public GridObject[,] GetAllGridObjectBuildings()
    {
        // Returns the backing array itself, so writes through it skip the bounds check and the
        // pathfinding refresh in SetGridObjectBuilding.
        return gridArrayBuildings;
    }
    
    public GridObject[,] GetAllGridObjectRoads()
    {
        return gridArrayRoads;
    }

    private bool IsOutOfBounds(int x, int z)
    {
        return x < 0 || z < 0 || x >= width || z >= height;
    }
}
