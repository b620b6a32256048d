/*
 * Crafting station that opens JewelryStationWindow on click. Like the forge, it has a (false, 1,
 * 1) heat-source buffer, but its output buffer is built as (false, 1, 4) while its input uses
 * (false, 20, 4).
 */
using RensaTro.Enums;

namespace RensaTro.Buildings
{
    public class JewelryStation : BaseBuilding
    {
        public override void OnBuildingClicked()
        {
            // Clicks are ignored while paused or without a prefab.
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;

            WindowManager.Instance.SpawnWindow(this, WindowPrefab,
                go => { go?.GetComponent<JewelryStationWindow>().Initialize(this); });
        }

        protected override ResourceManager InputBuffer { get; set; } = new(false, 20, 4);
        protected override ResourceManager HeatSourceBuffer { get; set; } = new(false, 1, 1);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 1, 4);


        public override long BuildingTypeId { get; set; } = (long)BuildingType.JewelryStation;
    }
}
