/*
 * Return leg of a harbor shipment, carrying the orders bought abroad and the leftover gold back to
 * the harbor found by harborId. While counting down it starts the harbor's arrival animation once,
 * when five or fewer time units remain. On completion it adds the bought orders to the harbor's
 * input buffer, credits the gold and stops listening for time events. It then refreshes the harbor
 * window if one is open. Its state round-trips through OnSave and OnLoad as a four-element array.
 */
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using UnityEngine;

namespace Tasks
{
    public class ReturnShipmentTask : TimeBasedTask
    {
        public List<MarketOrder> boughtItems;

        private Faction faction;
        private Guid harborId;
        private int gold;
        /// <summary>
        /// Set once the arrival animation has started, so the trigger fires only once per instance;
        /// it is not saved, so it is false again after a load.
        /// </summary>
        private bool setAnimator;
        
        public ReturnShipmentTask(Guid id, TaskTimeUnit timeUnit, int duration, List<MarketOrder> boughtItems, Faction faction, int gold, Guid harborId) : base(id,
            timeUnit, duration)
        {
            this.boughtItems = boughtItems;
            this.faction = faction;
            this.harborId = harborId;
            this.gold = gold;
        }

        public ReturnShipmentTask()
        {
        }

        protected override void OnUpdate(object sender, EventArgs eventArgs)
        {
            base.OnUpdate(sender, eventArgs);

            // base.OnUpdate has already decremented. Example: with duration 10 the animation
            // starts on the fifth update, when DurationLeft becomes 5.
            if (DurationLeft > 5) return;
            if (setAnimator) return;
            
            Harbor harbor = GridManager.GridBuilder.GetBuildingGridObjectForId(harborId).Instance.GetComponent<Harbor>();
            harbor.animator.SetTrigger("ShipmentArriving");
            harbor.animator.SetBool("ShipInDock", true);
            setAnimator = true;
        }

        protected override void Execute()
        {
            Debug.Log($"Shipment Returned | Bought {boughtItems.Count} items | Received {gold} gold back");
            
            Harbor harbor = GridManager.GridBuilder.GetBuildingGridObjectForId(harborId).Instance.GetComponent<Harbor>();
            // Cast converts each MarketOrder to ResourceRequirement during enumeration, so every
            // element must be a ResourceRequirement or it throws.
            harbor.GetInputBuffer().AddResources(boughtItems.Cast<ResourceRequirement>().ToList());
            GoldHelper.AddGold(gold);
            // Kept by the task manager (and saves) for the harbor's summary until Harbor.CleanShipments.
            UnassignFromEvents();

            if (WindowManager.Instance.WindowOpenForBuilding(harbor._id))
            {
                HarborWindow window = WindowManager.Instance.GetWindowForBuilding(harbor._id).GetComponent<HarborWindow>();
                window.UpdateShippingVisuals();
                window.ClearManifests();
                harbor.animator.SetBool("ShipInDock", true);
            }
        }

        public override object[] OnSave()
        {
            return new object[]
            {
                boughtItems,
                faction,
                gold,
                harborId,
            };
        }

        public override void OnLoad(object[] parameters)
        {
            boughtItems = (List<MarketOrder>)parameters[0];
            // Saved values may come back in another numeric or string form, so they are converted
            // rather than cast. The indices must match the order written by OnSave.
            faction = (Faction)Convert.ToInt32(parameters[1]);
            gold = Convert.ToInt32(parameters[2]);
            harborId = Guid.Parse(parameters[3].ToString());
        }
    }
}
