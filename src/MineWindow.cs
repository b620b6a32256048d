/*
 * Building window for a mine that only shows the station's output buffer, after the base window is
 * initialized.
 */
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using TMPro;
using UnityEngine;

public class MineWindow : BaseBuildingWindow
{
    [SerializeField] private InventoryVisualizer outputVisualizer;
    private Mine station { get; set; }

    public void Initialize(Mine newStation)
    {
        Initialize();
        station = newStation;
        outputVisualizer.Initialize(station.GetOutputBuffer());
    }
}
