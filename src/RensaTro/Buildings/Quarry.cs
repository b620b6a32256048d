/*
 * Quarry building that takes no input, keeps an output buffer and opens a QuarryWindow bound to
 * itself when clicked outside the pause menu.
 */
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.Pathfinding;
using BuildingType = RensaTro.Enums.BuildingType;

namespace RensaTro.Buildings
{
    public class Quarry : BaseBuilding
    {
        public override long BuildingTypeId { get; set; } = (long)BuildingType.Quarry;

        /// <summary>
        /// Zero for both numeric arguments: the quarry has no input storage.
        /// </summary>
        protected override ResourceManager InputBuffer { get; set; } = new(false, 0, 0);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 20, 4);


        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;
            WindowManager.Instance.SpawnWindow(this, WindowPrefab, go =>
            {
                // A null window object is skipped; otherwise the window is given this quarry.
                go?.GetComponent<QuarryWindow>().Initialize(this);
            });
        }

       
    }
}
