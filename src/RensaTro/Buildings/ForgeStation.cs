/*
 * Crafting station that opens ForgeWindow on click. Besides input and output buffers built as
 * (false, 20, 4), it adds a separate heat-source buffer built as (false, 1, 1).
 */
using RensaTro.Enums;

namespace RensaTro.Buildings
{
    public class ForgeStation : BaseBuilding
    {
        public override void OnBuildingClicked()
        {
            // Clicks are ignored while paused or when no window prefab is assigned.
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;

            WindowManager.Instance.SpawnWindow(this, WindowPrefab,
                go => { go?.GetComponent<ForgeWindow>().Initialize(this); });
        }

        protected override ResourceManager InputBuffer { get; set; } = new(false, 20, 4);
        protected override ResourceManager HeatSourceBuffer { get; set; } = new(false, 1, 1);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 20, 4);


        public override long BuildingTypeId { get; set; } = (long)BuildingType.ForgeStation;
    }
}
