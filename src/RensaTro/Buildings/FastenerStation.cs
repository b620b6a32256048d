/*
 * Crafting station that opens FastenerStationWindow on click. Each time an item finishes, it adds
 * the recipe's output quantity to the fasteners_created stat before running the base finishing
 * step.
 */
using RensaTro.Enums;

namespace RensaTro.Buildings
{
    public class FastenerStation : BaseBuilding
    {
        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;

            WindowManager.Instance.SpawnWindow(
                this, WindowPrefab, go =>
                {
                    go?.GetComponent<FastenerStationWindow>().Initialize(this);
                }
            );
        }

        protected override void FinishItemCreation()
        {
     
            // Reads CurrentlyCraftingRecipe before the base call. For example, a recipe with
            // OutputQuantity 3 adds 3 to the counter.
            ItemStatsManager.Instance.UpdateCustomStat("fasteners_created", CurrentlyCraftingRecipe.OutputQuantity);
            base.FinishItemCreation();
        }

        public override long BuildingTypeId { get; set; } = (long)BuildingType.FastenerStation;

        /// <summary>
        /// Input and output buffers are built from the same arguments, (false, 20, 4).
        /// </summary>
        protected override ResourceManager InputBuffer { get; set; } = new(false, 20, 4);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 20, 4);
    }
}
