/*
 * Crafting station that opens KilnWindow on click. It is the only one of these buildings that
 * overrides ProgressBuffer, which is built as (false, 1, 1) like its heat-source buffer. Its input
 * and output buffers are built as (false, 20, 4).
 */
using RensaTro.Buildings.Windows;
using RensaTro.Enums;

namespace RensaTro.Buildings
{
    public class Kiln : BaseBuilding
    {
        public override void OnBuildingClicked()
        {
            // Clicks are ignored while paused or when no window prefab is assigned.
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;

            WindowManager.Instance.SpawnWindow(
                this, WindowPrefab, go => { go?.GetComponent<KilnWindow>().Initialize(this); }
            );
        }

        protected override ResourceManager InputBuffer { get; set; } = new(false, 20, 4);
        protected override ResourceManager ProgressBuffer { get; set; } = new(false, 1, 1);
        protected override ResourceManager HeatSourceBuffer { get; set; } = new(false, 1, 1);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 20, 4);

        public override long BuildingTypeId { get; set; } = (long)BuildingType.Kiln;
    }
}
