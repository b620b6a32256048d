/*
 * Abandoned Bazaar: it behaves like HarborAbandoned, but its window is initialized with
 * BuildingType.Bazaar instead of Harbor.
 */
using System;
using RensaTro.Enums;
using RensaTro.Items;

namespace RensaTro.Buildings
{
    public class BazaarAbandoned : HarborAbandoned
    {
        public override void OnBuildingClicked()
        {
            // Clicks do nothing while the game is paused or when no window prefab is assigned.
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;

            WindowManager.Instance.SpawnWindow(this, WindowPrefab,
                go => { go?.GetComponent<HarborAbandonedWindow>().Initialize(this, BuildingType.Bazaar); });
        }


        [field: NonSerialized]
        public override long BuildingTypeId { get; set; } = (long)BuildingType.BazaarAbandoned;
    }
}
