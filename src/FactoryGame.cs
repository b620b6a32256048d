/*
 * Holds the grid's scene-wide state through a static Instance set in Awake; later duplicates
 * destroy their own GameObject. Start finds the parent transforms for buildings, decor and roads,
 * then subscribes to building placement and deletion events. Those events track the last placed
 * building that can be used in routes. OnSave stores that building's id, using Guid.Empty for
 * none. OnLoad gets the harbor and architect atelier from the GridBuilder and resolves the saved
 * id back to a building.
 */
using System;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.GridMap.Scripts;
using RensaTro.SaveSystem;
using Events;
using UnityEngine;
using Utils;


public class GridManager : MonoBehaviour, ISaveSystemEntity
{
    public static GridManager Instance;

    [SerializeField]
    private GridBuilder _gridBuilder;
    /// <summary>
    /// Returns null when no GridManager has registered yet, so static callers can check before they
    /// use it.
    /// </summary>
    public static GridBuilder GridBuilder => Instance != null ? Instance._gridBuilder : null;
    public static Transform buildingParentCollection;
    public static Transform decorParentCollection;
    public static Transform roadParentCollection;
    
    public Harbor Harbor { get; set; }
    public ArchitectAtelier ArchitectAtelier { get; set; }
    public BaseBuilding LastPlacedBuilding { get; set; }
    
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // When nothing is assigned in the inspector, the GridBuilder is looked up on the
            // object tagged "GridBuilder".
            if (_gridBuilder is null)
                _gridBuilder = GameObject.FindGameObjectWithTag("GridBuilder").GetComponent<GridBuilder>();
        } else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }
    
    void Start()
    {
        // If there is no object tagged EntityParents, or the named child is not found, entities go
        // under this manager's own transform.
        buildingParentCollection = GameObject.FindWithTag("EntityParents")?
            .FindTransformInChildWithName("Buildings") ?? transform;
        decorParentCollection = GameObject.FindWithTag("EntityParents")?
            .FindTransformInChildWithName("Decors") ?? transform;
        roadParentCollection = GameObject.FindWithTag("EntityParents")?
            .FindTransformInChildWithName("Roads") ?? transform;
        
        // Start needs EventManager.Instance to exist already.
        EventManager.Instance.BuildingPlaced += OnBuildingPlaced;
        EventManager.Instance.BuildingDeleted += OnBuildingDeleted;
    }
    
    void OnBuildingPlaced(object sender, BuildingPlacedEventArgs e)
    {
        // Only buildings whose definition is usable in routes replace the tracked building. Other
        // placements leave it as it was.
        if (e.Building.BuildingDefinition.UsableInRoutes)
            LastPlacedBuilding = e.Building;
    }
    
    void OnBuildingDeleted(object sender, BuildingDeletedEventArgs e)
    {
        // The tracked reference is cleared when its own grid object is deleted, so nothing holds a
        // deleted building.
        if (LastPlacedBuilding == e.GridObject.Instance.GetComponent<BaseBuilding>())
            LastPlacedBuilding = null;
    }

    public object OnSave()
    {
        // With no tracked building, Guid.Empty is stored, and OnLoad treats that as "none".
        return new GridManagerSaveData(LastPlacedBuilding?._id ?? Guid.Empty);
    }

    public void OnLoad(SaveData saveData)
    {
        // Harbor and ArchitectAtelier are set before any early return, so they are filled even
        // when the save has no last building.
        Harbor = _gridBuilder.GetHarbor();
        ArchitectAtelier = _gridBuilder.GetArchitectAtelier();
            
        if (saveData.gridManagerSaveData != null && saveData.gridManagerSaveData.lastPlacedBuildingId != Guid.Empty)
        {
            var lastPlacedBuildingGridObj = _gridBuilder.GetBuildingGridObjectForId(saveData
                .gridManagerSaveData.lastPlacedBuildingId);

            // If no grid object has the saved id, LastPlacedBuilding keeps whatever value it had
            // before.
            if (lastPlacedBuildingGridObj == null) return;
                
            LastPlacedBuilding = lastPlacedBuildingGridObj.Instance.GetComponent<BaseBuilding>();
        }
    }
}

/// <summary>
/// Save payload for GridManager. It holds just the id of the last placed building, and Guid.Empty
/// means none.
/// </summary>
public class GridManagerSaveData
{
    public Guid lastPlacedBuildingId;
    
    public GridManagerSaveData(){}
    
    public GridManagerSaveData(Guid lastPlacedBuildingId)
    {
        this.lastPlacedBuildingId = lastPlacedBuildingId;
    }
}
