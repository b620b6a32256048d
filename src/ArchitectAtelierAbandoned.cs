/*
 * Abandoned architect atelier building. Clicking it opens its window unless no window prefab is
 * set or the pause menu is showing, and the window is initialized with the ArchitectAtelier
 * building type.
 */
using RensaTro;
using RensaTro.Buildings;
using UnityEngine;

public class ArchitectAtelierAbandoned : BaseBuilding
{
    protected override ResourceManager OutputBuffer { get; set; } = new ResourceManager(false, 100, 8);
    [field: System.NonSerialized] public override long BuildingTypeId { get; set; } = (long)RensaTro.Enums.BuildingType.ArchitectAtelierAbandoned;

    public override void OnBuildingClicked()
    {
        if (WindowPrefab is null || StateManager.Instance().CurrentState == RensaTro.Enums.GameState.PAUSE_MENU)
        {
            return;
        }

        WindowManager.Instance.SpawnWindow(this, WindowPrefab, (GameObject go) => { go?.GetComponent<ArchitectAtelierAbandonedWindow>().Initialize(this, RensaTro.Enums.BuildingType.ArchitectAtelier); });
    }

    /// <summary>
    /// Input and output share one buffer, so resources handed in through this call land in
    /// OutputBuffer.
    /// </summary>
    public override ResourceManager GetInputBuffer()
    {
        return OutputBuffer;
    }
}
