using RensaTro.Buildings;

using UnityEngine;

/// <summary>
/// Window for a storage crate that shows its output buffer.
/// </summary>
public class StorageCrateWindow : BaseBuildingWindow
{
    [Header("Outputs")] [Space]
    [SerializeField] private InventoryVisualizer outputVisualizer;
    
    public StorageCrate station { get; set; }

    /// <summary>
    /// Called on initialisation of the window.
    /// </summary>
    /// <param name="newStation">Station that is represented by this window.</param>
    public void Initialize(StorageCrate newStation)
    {
        // The base setup runs before the station is assigned and its buffer bound.
        Initialize();
        
        station = newStation;

        outputVisualizer.Initialize(station.GetOutputBuffer());
    }
}
