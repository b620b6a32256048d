/*
 * Window for an abandoned harbor that is restored by paying resources from its output buffer.
 * AttemptUnlock checks and removes the expanded requirements, then Unlock deletes the abandoned
 * building from the grid and closes its window. It then loads a preset of the given harbor type at
 * the same cell, with the same id and facing, and hands the old output buffer to the new Harbor
 * component. The debug button calls Unlock directly, skipping the resource check, and is hidden
 * unless debug is allowed.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using static RensaTro.GridMap.Scripts.GridBuilder;
using RensaTro.Items;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class HarborAbandonedWindow : BaseBuildingWindow
{
    public HarborAbandoned station { get; set; }

    [SerializeField]
    private InventoryVisualizer outputVisualizer;
    [SerializeField] 
    private RequirementVisualizer requirementsVisualizer;
    
    [SerializeField]
    private List<ResourceRequirement> requirementsForUnlock;

    [SerializeField]
    private Button _tryUnlockButton;
    
    [SerializeField]
    private Button _debugUnlockButton;

    private BuildingType _harborType;
    
    public void Initialize(HarborAbandoned newStation, BuildingType harborType)
    {
        Initialize();

        station = newStation;
        _harborType = harborType;
        
        // Replaces the serialized list with its expanded form, and that expanded list is what both
        // the visualizer and the unlock check use.
        requirementsForUnlock =
            requirementsForUnlock.SelectMany(r => r.DuplicateForMaterialsIgnoringFilters()).ToList();
        
        outputVisualizer.Initialize(station.GetOutputBuffer());
        requirementsVisualizer.Init(requirementsForUnlock);
       
        _tryUnlockButton.onClick.AddListener(AttemptUnlock);
        _debugUnlockButton.onClick.AddListener(Unlock);
        
        if (!MonoSingleton<BuildFeatureManager>.Instance.DebugAllowed)
        {
            _debugUnlockButton.gameObject.SetActive(false);
        }
        
        dragWindow.SetHeader(newStation.Name);
    }

    public void AttemptUnlock()
    {
        if (station.GetOutputBuffer().HasRequirements(requirementsForUnlock, false, true))
        {
            station.GetOutputBuffer().RemoveResources(requirementsForUnlock, false, true);
            Unlock();
        }
        else
        {
            ToastManager.Instance.ShowToast(ToastType.WARNING, LocalisationSystem.GetLocalisedValue("toast_info_not_enough_to_unlock_harbor"), 10);

        }
    }

    private void Unlock()
    {
        var windowID = station._id;
        var gridObjectToDelete = GridManager.GridBuilder.grid.GetGridObjectBuilding(station.GridX, station.GridZ);
        // Facing is read before deletion so the restored harbor keeps the same orientation.
        var facing = gridObjectToDelete.Facing;
        var deleted = GridManager.GridBuilder.DeleteGridObject(gridObjectToDelete);

        if (deleted)
        {
            // The old window is closed by its id, and that id is reused as the new building's id
            // in the preset below.
            MonoSingleton<WindowManager>.Instance.WindowDestroyed(windowID);

            var gridPresets = new List<GridObjectPreset>
            {
                new GridObjectPreset(windowID, station.GridX, station.GridZ, SelectionType.Building,
                    (long)_harborType, 0, false, false, null, facing),
            };
            GridManager.GridBuilder.Load(gridPresets, _ => { });
            
            // After Load, the new harbor is looked up at the same grid cell and receives the
            // abandoned station's output buffer.
            GridManager.GridBuilder.grid.GetGridObjectBuilding(station.GridX, station.GridZ).Instance.GetComponent<Harbor>().HarborRestored(station.GetOutputBuffer());
        }
        else
        {
            Debug.LogError("Something went wrong trying to unlock the harbour.");
        }
    }
}
