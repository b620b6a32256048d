/*
 * Railway station building that keeps the base buffers and opens its window when clicked, unless
 * the pause menu is up or no prefab is set.
 */
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.Pathfinding;
using BuildingType = RensaTro.Enums.BuildingType;

namespace RensaTro.Buildings
{
    public class RailwayStation : BaseBuilding
    {
        public override long BuildingTypeId { get; set; } = (long)BuildingType.RailwayStation;
        
        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;
            // The callback does nothing; the window is spawned without being given this station.
            WindowManager.Instance.SpawnWindow(this, WindowPrefab, go =>
            {

            });
        }

        
    }
}
