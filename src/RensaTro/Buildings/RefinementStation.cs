/*
 * Refinement station with input, one-slot heat source and output buffers. When clicked outside the
 * pause menu it opens a RefinementStationWindow bound to itself.
 */
using RensaTro.Buildings.Windows;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.Pathfinding;
using BuildingType = RensaTro.Enums.BuildingType;

namespace RensaTro.Buildings
{
    public class RefinementStation : BaseBuilding
    {
        public override long BuildingTypeId { get; set; } = (long)BuildingType.RefinementStation;

        protected override ResourceManager InputBuffer { get; set; } = new(false, 20, 4);
        /// <summary>
        /// Both numeric arguments are 1, the smallest buffer of the three.
        /// </summary>
        protected override ResourceManager HeatSourceBuffer { get; set; } = new(false, 1, 1);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 20, 4);
        
        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;
            WindowManager.Instance.SpawnWindow(this, WindowPrefab, go =>
            {
                // A null window object is skipped; otherwise the window receives this station.
                go?.GetComponent<RefinementStationWindow>().Initialize(this);
            });
        }

        
    }
}
