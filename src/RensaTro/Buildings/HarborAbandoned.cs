/*
 * Ruined harbor that opens HarborAbandonedWindow with BuildingType.Harbor on click. Deliveries
 * land in its OutputBuffer, because GetInputBuffer returns that buffer. The Bazaar and Gondola
 * ruins subclass it and change only their id and the type passed to the window.
 */
using System;
using RensaTro.Enums;
using RensaTro.Items;

namespace RensaTro.Buildings
{
    public class HarborAbandoned : BaseBuilding
    {
        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;

            WindowManager.Instance.SpawnWindow(this, WindowPrefab,
                go => { go?.GetComponent<HarborAbandonedWindow>().Initialize(this, BuildingType.Harbor); });
        }


        public override ResourceManager GetInputBuffer()
        {
            return OutputBuffer;
        }

        /// <summary>
        /// Built as (false, 100, 16), unlike the working Harbor's (false, 100, 24).
        /// </summary>
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 100, 16);

        [field: NonSerialized]
        public override long BuildingTypeId { get; set; } = (long)BuildingType.HarborAbandoned;
    }
}
