/*
 * Workbench building with an input and an output buffer. When clicked outside the pause menu it
 * opens a WorkbenchWindow bound to itself.
 */
using RensaTro.Buildings.Windows;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.Pathfinding;
using BuildingType = RensaTro.Enums.BuildingType;

namespace RensaTro.Buildings
{
    public class Workbench : BaseBuilding
    {
        public override long BuildingTypeId { get; set; } = (long)BuildingType.Workbench;

        /// <summary>
        /// Input takes 20 and 5, while output takes 1 and 4.
        /// </summary>
        protected override ResourceManager InputBuffer { get; set; } = new(false, 20, 5);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 1, 4);
        
        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;
            WindowManager.Instance.SpawnWindow(this, WindowPrefab, go =>
            {
                // A null window object is ignored; otherwise the window gets this workbench.
                go?.GetComponent<WorkbenchWindow>().Initialize(this);
            });
        }

       
    }
}
