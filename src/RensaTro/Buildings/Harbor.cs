/*
 * Trading port that holds at most one outbound ShipmentTask and one ReturnShipmentTask, each
 * tracked by id in TimeBasedTaskManager. IsShipping treats a task with DurationLeft above zero as
 * active. The animator's ShipInDock flag is set to the opposite of that on Start, StartShipment
 * and OnLoad. Saving writes only the task ids, and loading resolves them through the task manager,
 * so that manager must already hold the tasks when OnLoad runs. The OutputBuffer also serves as
 * the input buffer.
 */
using System;
using System.Collections.Generic;
using RensaTro.Audio;
using RensaTro.Enums;
using RensaTro.Items;
using Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace RensaTro.Buildings
{
    public class Harbor : BaseBuilding
    {
        public Animator animator;
        /// <summary>
        /// Used in place of WindowPrefab while the build is limited.
        /// </summary>
        [SerializeField] protected GameObject ComingSoonWindowPrefab;

        [SerializeField] private AudioClip _shipmentDepartureAudioClip;

        /// <summary>
        /// Null until a shipment starts or a save is loaded. Once set, only CleanShipments or
        /// OnLoad replace these, even after DurationLeft reaches zero.
        /// </summary>
        public ShipmentTask Shipment { get; private set; }
        public ReturnShipmentTask ReturnShipment { get; private set; }

        private void Start()
        {
            animator.SetBool("ShipInDock", !IsShipping());
        }

        public override void OnBuildingClicked()
        {
            // When LimitedBuild is on, the coming-soon prefab is used and the callback skips
            // HarborWindow initialization.
            var windowPrefabToUse =
                BuildFeatureManager.Instance.LimitedBuild ? ComingSoonWindowPrefab : WindowPrefab;

            if (windowPrefabToUse == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU)
                return;

            WindowManager.Instance.SpawnWindow(this, windowPrefabToUse, go =>
            {
                if (!BuildFeatureManager.Instance.LimitedBuild)
                    go?.GetComponent<HarborWindow>().Initialize(this);
            });
        }

        protected override ResourceManager OutputBuffer { get; set; } = new(false, 100, 24);

        /// <summary>
        /// Items delivered to the harbor go into the same buffer it hands items out from.
        /// </summary>
        public override ResourceManager GetInputBuffer()
        {
            return OutputBuffer;
        }

        /// <summary>
        /// Moves every item from the given manager into this harbor's output buffer, ends building
        /// placement, and registers this instance as GridManager's harbor.
        /// </summary>
        public void HarborRestored(ResourceManager resourceManager)
        {
            resourceManager.MoveItemsTo(OutputBuffer, resourceManager.GetAsList(), false, true);
            CursorManager.Instance.PlacingBuilding = false;
            GridManager.Instance.Harbor = this;
        }

        public void StartShipment(List<ResourceRequirement> itemsToSell, List<MarketOrder> itemsToBidOn,
            Faction faction, int spentGold)
        {
            // A second call is ignored while either task has time left, so an outbound voyage
            // can't be overwritten.
            if (IsShipping()) return;

            ItemStatsManager.Instance.UpdateCustomStat("ships_embarked", 1);

            // Debug builds count the duration in ticks instead of days so voyages finish
            // quickly.
            Shipment = new ShipmentTask(
                Guid.NewGuid(),
                BuildFeatureManager.Instance.DebugAllowed ? TaskTimeUnit.Tick : TaskTimeUnit.Day,
                FactionManager.Instance.GetDaysForShipments(faction),
                itemsToSell,
                itemsToBidOn,
                faction,
                spentGold,
                _id
            );

            // ShipInDock becomes false only if the new task's DurationLeft is positive, for
            // example a 3-day voyage. A zero-day duration leaves the ship shown in dock.
            animator.SetTrigger("StartShipment");
            animator.SetBool("ShipInDock", !IsShipping());
            SoundManager.Instance.PlayEffect(_shipmentDepartureAudioClip);
        }

        /// <summary>
        /// Replaces any earlier return shipment without checking it; debug builds add 10 to the
        /// duration, counted in ticks.
        /// </summary>
        public void StartReturnShipment(List<MarketOrder> boughtItems, int gold, Faction faction)
        {
            // Does not touch the animator.
            ReturnShipment = new ReturnShipmentTask(
                Guid.NewGuid(),
                BuildFeatureManager.Instance.DebugAllowed ? TaskTimeUnit.Tick : TaskTimeUnit.Day,
                BuildFeatureManager.Instance.DebugAllowed
                    ? FactionManager.Instance.GetDaysForShipments(faction) + 10
                    : FactionManager.Instance.GetDaysForShipments(faction),
                boughtItems,
                faction,
                gold,
                _id
            );
        }

        public bool IsShipping()
        {
            // A null task counts as not shipping. For example, a Shipment at 0 with a
            // ReturnShipment at 2 still returns true.
            return Shipment is { DurationLeft: > 0 } || ReturnShipment is { DurationLeft: > 0 };
        }


        public bool ShipmentReturnedButNotSeen()
        {
            // True once the return task's time has run out and CleanShipments hasn't cleared it
            // yet; false when there is no return task.
            return ReturnShipment is { DurationLeft: <= 0 };
        }

        public void CleanShipments()
        {
            // Each task is removed from the manager before its reference is dropped, so neither
            // the manager nor this harbor keeps it.
            if (Shipment != null) TimeBasedTaskManager.Instance.RemoveTask(Shipment.Id);
            if (ReturnShipment != null) TimeBasedTaskManager.Instance.RemoveTask(ReturnShipment.Id);
            Shipment = null;
            ReturnShipment = null;
        }

        public override BaseBuildingSaveData OnSave()
        {
            // Null tasks leave their id at Guid.Empty.
            var saveData = base.OnSave();
            if (Shipment != null)
                saveData.shipmentTaskId = Shipment.Id;

            if (ReturnShipment != null)
                saveData.returnShipmentTaskId = ReturnShipment.Id;

            return saveData;
        }

        public override void OnLoad(BaseBuildingSaveData saveData)
        {
            // A null save returns before base.OnLoad and leaves the harbor as it is.
            if (saveData == null) return;
            base.OnLoad(saveData);

            // These direct casts throw if an id resolves to a task of another type; a null result
            // stays null.
            Shipment = (ShipmentTask)TimeBasedTaskManager.Instance.GetTask(saveData.shipmentTaskId);
            ReturnShipment = (ReturnShipmentTask)TimeBasedTaskManager.Instance.GetTask(saveData.returnShipmentTaskId);

            animator.SetBool("ShipInDock", !IsShipping());
        }


        [field: NonSerialized]
        public override long BuildingTypeId { get; set; } = (long)BuildingType.Harbor;
    }
}
