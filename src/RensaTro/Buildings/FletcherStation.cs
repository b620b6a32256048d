/*
 * Crafting station that opens FletcherStationWindow on click. Its input and output buffers are
 * both built as (false, 20, 5).
 */
using RensaTro.Enums;

namespace RensaTro.Buildings
{
    public class FletcherStation : BaseBuilding
    {
        public override void OnBuildingClicked()
        {
            // Clicks are ignored while paused or when no window prefab is set.
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;

            WindowManager.Instance.SpawnWindow(
                this, WindowPrefab,
                go => { go.GetComponent<FletcherStationWindow>().Initialize(this); }
            );
        }

        public override long BuildingTypeId { get; set; } = (long)BuildingType.FletcherStation;

        protected override ResourceManager InputBuffer { get; set; } = new(false, 20, 5);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 20, 5);
    }
}
