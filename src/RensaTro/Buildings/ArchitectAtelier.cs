/*
 * Building that has only an output buffer, which GetInputBuffer also returns, so items delivered
 * to it land in the same store it hands out. A click opens its window unless the pause menu is
 * showing or no window prefab is set.
 */
using RensaTro.Enums;
using ModCore;

namespace RensaTro.Buildings
{
    public class ArchitectAtelier : BaseBuilding
    {
        public override long BuildingTypeId { get; set; } = (long)BuildingType.ArchitectAtelier;
        protected override ResourceManager OutputBuffer { get; set; } = new ResourceManager(false, 100, 8);

        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU)
            {
                return;
            }

            MonoSingleton<WindowManager>.Instance.SpawnWindow(this, WindowPrefab, go => go?.GetComponent<ArchitectAtelierWindow>().Initialize(this));
        }

        public override ResourceManager GetInputBuffer()
        {
            return OutputBuffer;
        }

        /// <summary>
        /// Moves every item from the given manager into the output buffer, ends building placement
        /// on the cursor, and registers this building as the grid's atelier.
        /// </summary>
        public void ArchitectAtelierRestored(ResourceManager resourceManager)
        {
            resourceManager.MoveItemsTo(OutputBuffer, resourceManager.GetAsList());
            MonoSingleton<CursorManager>.Instance.PlacingBuilding = false;
            GridManager.Instance.ArchitectAtelier = this;
        }
    }
}
