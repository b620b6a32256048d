/*
 * Building with input, output and heat-source buffers whose only own behaviour is its click
 * handler. A click opens an ArmoryWindow bound to this building unless no window prefab is set or
 * the pause menu is showing.
 */
using RensaTro.Enums;
using ModCore;

namespace RensaTro.Buildings
{
    public class Armory : BaseBuilding
    {
        public override long BuildingTypeId { get; set; } = (long)BuildingType.Armory;
        protected override ResourceManager InputBuffer { get; set; } = new(false, 20, 4);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 1, 4);
        protected override ResourceManager HeatSourceBuffer { get; set; } = new(false, 1, 1);

        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU)
            {
                return;
            }

            // The null-conditional call skips initialization when no window object is passed back.
            MonoSingleton<WindowManager>.Instance.SpawnWindow(this, WindowPrefab, go => go?.GetComponent<ArmoryWindow>().Initialize(this));
        }
    }
}
