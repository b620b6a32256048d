/*
 * Woodsaw building with input and output buffers built from the same numeric arguments. When
 * clicked outside the pause menu it opens a WoodsawWindow bound to itself.
 */
using RensaTro.Buildings.Windows;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.Pathfinding;
using BuildingType = RensaTro.Enums.BuildingType;

namespace RensaTro.Buildings
{
    public class Woodsaw : BaseBuilding
    {
        public override long BuildingTypeId { get; set; } = (long)BuildingType.Woodsaw;

        protected override ResourceManager InputBuffer { get; set; } = new(false, 20, 4);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 20, 4);

        
       
        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;
            WindowManager.Instance.SpawnWindow(this, WindowPrefab, go =>
            {
                // A null window object is ignored; otherwise the window is initialized with this
                // woodsaw.
                go?.GetComponent<WoodsawWindow>().Initialize(this);
            });
        }
    }
}
