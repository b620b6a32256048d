/*
 * Producer building with an input buffer built as (false, 0, 0) and an output buffer built as
 * (false, 20, 4). Clicking opens MineWindow.
 */
using RensaTro.Enums;
using RensaTro.Items;

namespace RensaTro.Buildings
{
    public class Mine : BaseBuilding
    { 
        public override void OnBuildingClicked()
        {
            // Clicks are ignored while paused or when no window prefab is assigned.
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;

            WindowManager.Instance.SpawnWindow(this, WindowPrefab,
                go => { go?.GetComponent<MineWindow>().Initialize(this); });
        }


        public override long BuildingTypeId { get; set; } = (long)BuildingType.Mine;

        protected override ResourceManager InputBuffer { get; set; } = new(false, 0, 0);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 20, 4);
        
        
    }
}
