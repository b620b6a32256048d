/*
 * Window for a quarry building: runs the base window setup, then shows the quarry's output buffer
 * in its inventory visualizer.
 */
using RensaTro.Buildings;
using UnityEngine;

public class QuarryWindow : BaseBuildingWindow
{
    [SerializeField] private InventoryVisualizer outputVisualizer;

    private Quarry station { get; set; }

    public void Initialize(Quarry newStation)
    {
        this.Initialize();

        this.station = newStation;
        outputVisualizer.Initialize(this.station.GetOutputBuffer());
    }


}
