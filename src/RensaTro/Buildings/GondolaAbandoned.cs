/*
 * Abandoned Gondola: it behaves like HarborAbandoned, but its window is initialized with
 * BuildingType.Gondola instead of Harbor.
 */
using System;
using RensaTro.Enums;
using RensaTro.Items;

namespace RensaTro.Buildings
{
    public class GondolaAbandoned : HarborAbandoned
    {
        public override void OnBuildingClicked()
        {
            // Clicks are ignored while paused or when no window prefab is set.
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;

            WindowManager.Instance.SpawnWindow(this, WindowPrefab,
                go => { go?.GetComponent<HarborAbandonedWindow>().Initialize(this, BuildingType.Gondola); });
        }


        [field: NonSerialized]
        public override long BuildingTypeId { get; set; } = (long)BuildingType.GondolaAbandoned;
    }
}
