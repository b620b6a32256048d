/*
 * Storage crate whose single buffer serves as both its input and its output, viewed through a
 * StorageCrateWindow.
 */
using RensaTro.Enums;
using RensaTro.Items;
using BuildingType = RensaTro.Enums.BuildingType;

namespace RensaTro.Buildings
{
    public class StorageCrate : BaseBuilding
    {
        public override long BuildingTypeId { get; set; } = (long)BuildingType.StorageCrate;


        /// <summary>
        /// The third argument is 3 * 6 = 18, against 4 for most other buildings here.
        /// </summary>
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 20, 3 * 6);
        
        public override void OnBuildingClicked()
        {

            if(WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;
            WindowManager.Instance.SpawnWindow(this, WindowPrefab, go =>
            {
                go?.GetComponent<StorageCrateWindow>().Initialize(this);
            });
        }

        /// <summary>
        /// Returns the output buffer, so anything delivered as input lands in the same inventory
        /// that is taken from.
        /// </summary>
        public override ResourceManager GetInputBuffer()
        {
            return OutputBuffer;
        }
    }
}
