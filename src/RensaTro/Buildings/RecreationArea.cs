/*
 * Recreation area with empty input and output buffers that opens a RecreationAreaWindow when
 * clicked. When it releases workers, it sends each one to whichever recreation area the manager
 * reports as least occupied.
 */
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.Pathfinding;
using RensaTro.UI.Windows;
using BuildingType = RensaTro.Enums.BuildingType;
using RecreationAreaManager = global::Pathfinding.RecreationAreaManager;

namespace RensaTro.Buildings
{
    public class RecreationArea : BaseBuilding
    {
        public override long BuildingTypeId { get; set; } = (long)BuildingType.RecreationArea;

        protected override ResourceManager InputBuffer { get; set; } = new(false, 0, 0);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 0, 0);


        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;
            WindowManager.Instance.SpawnWindow(this, WindowPrefab, go =>
            {
                go?.GetComponent<RecreationAreaWindow>().Initialize(this);
            });
        }

        /// <summary>
        /// Overrides the base release: each arrived worker is handed to the area with the fewest
        /// workers (Item2 of the manager's result), and that can be this same area. The
        /// least-occupied area is looked up again for every worker, so the workers spread out as
        /// the counts change.
        /// </summary>
        public override void ReleaseWorkers()
        {
            arrivedWorkers.ForEach(worker =>
            {
                RecreationAreaManager.Instance.GetRecreationAreaWithLeastWorkers().Item2.WorkerArrivesAtBuilding(worker);
            });
        }
    }
}
