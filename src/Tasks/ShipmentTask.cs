/*
 * Outbound harbor shipment that trades with a faction when its countdown ends. Items the faction
 * currently requests are set aside as request orders, and the rest are sold at the dynamic sell
 * price, adding to player stock and to the carried gold. Bids are then filled from faction stock
 * while the gold covers them, and each purchase raises the faction score. The bought orders and
 * remaining gold go to the harbor's return shipment. soldItems, requestItems and
 * totalFactionScoreIncrease are filled during Execute and not saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro;
using Economy;
using ModCore;
using UnityEngine;

namespace Tasks
{
    public class ShipmentTask : TimeBasedTask
    {
        /// <summary>
        /// Goods carried out to sell; after Execute it holds only what was actually sold.
        /// </summary>
        private List<ResourceRequirement> itemsToSell;
        /// <summary>
        /// Buy orders; Execute overwrites each order's DayPrice with the current buy price.
        /// </summary>
        public List<MarketOrder> itemsToBidOn;

        public List<MarketOrder> soldItems;
        public List<MarketOrder> requestItems;

        public Faction faction;
        private Guid harborId;
        /// <summary>
        /// Gold carried on the ship: starts with the amount given, grows with sales and shrinks
        /// with purchases.
        /// </summary>
        private int gold;

        /// <summary>
        /// Running sum of the score added to the faction by every filled bid.
        /// </summary>
        public int totalFactionScoreIncrease;

        public ShipmentTask(Guid id, TaskTimeUnit timeUnit, int duration, List<ResourceRequirement> itemsToSell, List<MarketOrder> itemsToBidOn, 
            Faction faction, int gold, Guid harborId) : base(id,
            timeUnit, duration)
        {
            this.itemsToSell = itemsToSell;
            this.itemsToBidOn = itemsToBidOn;
            this.faction = faction;
            this.harborId = harborId;
            this.gold = gold;

            soldItems = new List<MarketOrder>();
            requestItems = new List<MarketOrder>();
        }

        public ShipmentTask()
        {
        }

        protected override void Execute()
        {
            Debug.Log($"Shipment arrived in {faction}");
            
            Harbor harbor = GridManager.GridBuilder.GetBuildingGridObjectForId(harborId).Instance.GetComponent<Harbor>();

            // The request manager decides which carried items match the faction's open requests;
            // those are recorded with zero prices.
            List<ResourceRequirement> requestable = FactionRequestManager.Instance.UpdatePossibleRequestsWithItems(faction, itemsToSell);
            requestable.ForEach(item =>
            {
                requestItems.Add(new MarketOrder(item.InnerResource, item.Count, 0, 0));
            });
            
            // Except is a set difference under ResourceRequirement's equality, so it also
            // collapses duplicate entries left in the sell list.
            itemsToSell = itemsToSell.Except(requestable).ToList();

            // The selector has side effects. For each item it credits player stock, records a sold
            // order at the unit sell price and yields price times count. Example: 3 units at 20
            // give 60 toward the sum.
            int price = itemsToSell.Select(x =>
            {
                FactionManager.Instance.AddPlayerStock(x.InnerResource, x.Count);
                
                int unitPrice = EconomyService.Instance.CalculateDynamicPriceForItem(x.InnerResource, faction, sell: true);
                
                soldItems.Add(new MarketOrder(x.InnerResource, x.Count, unitPrice, unitPrice));
                
                return unitPrice * x.Count;
            }).Sum();
            
            
            gold += price;
            ItemStatsManager.Instance.UpdateCustomStat("gold_sold_in_harbor", price);
            MilestoneManager.Instance.ProcessBuildingResearchMilestones();

            // A single shipment earning 10000 or more in sales unlocks the special building
            // research milestone.
            if (price >= 10000)
            {
                MilestoneManager.Instance.UnlockMilestone(MilestoneManager.Instance.GetSpecialMilestone(SpecialMilestones.BUILDING_RESEARCH_MILESTONE));
            }
            
            List<MarketOrder> overbidItems = new List<MarketOrder>();

            foreach (MarketOrder item in itemsToBidOn)
            {
                int buyPrice = EconomyService.Instance.CalculateDynamicPriceForItem(item.InnerResource, faction, sell: false);
                
                item.DayPrice = buyPrice; // Set bid order DayPrice to the initial price calculated.

                // Bids below the current buy price are skipped entirely.
                if (item.OfferedPrice < buyPrice) continue;
                
                // Buys at most what the faction holds. Example: stock 4 and order count 10 give
                // buyAmount 4; zero stock skips the order.
                int buyAmount = Math.Min(FactionManager.Instance.GetStockForItem(faction, item.InnerResource), item.Count);
                if (buyAmount == 0) continue;
                
                // Second price check with actual bought amount
                int itemPrice = item.OfferedPrice * buyAmount;
                // The check uses the gold remaining after earlier bids, so bids are filled in list
                // order until the money runs out. Example: offered 15 times 4 units costs 60.
                if (gold < itemPrice) continue;

                overbidItems.Add(new MarketOrder(item.InnerResource, buyAmount, item.OfferedPrice, item.DayPrice));
                gold -= itemPrice;
                    
                FactionManager.Instance.RemoveCountFromFactionStock(item.InnerResource, faction, buyAmount);
                
                //increase faction metrics
                int newScore = FactionManager.Instance.GetStoreDefinitionForResource(faction, item.InnerResource).FactionScoreIncrease * buyAmount;
                totalFactionScoreIncrease += newScore;
                FactionManager.Instance.IncreaseFactionScore(faction, newScore);
            }
            
            // Hands the filled orders and remaining gold to the harbor, which starts the return
            // shipment.
            harbor.StartReturnShipment(overbidItems, gold, faction);
            // Kept by the task manager (and saves) for the harbor's summary until Harbor.CleanShipments.
            UnassignFromEvents();
        }

        public override object[] OnSave()
        {
            return new object[]
            {
                itemsToSell,
                itemsToBidOn,
                faction,
                gold,
                harborId,
            };
        }

        public override void OnLoad(object[] parameters)
        {
            itemsToSell = (List<ResourceRequirement>)parameters[0];
            itemsToBidOn = (List<MarketOrder>)parameters[1];
            faction = (Faction)Convert.ToInt32(parameters[2]);
            gold = Convert.ToInt32(parameters[3]);
            harborId = Guid.Parse(parameters[4].ToString());
            // Results are not saved, so a loaded task starts with empty lists.
            soldItems = new List<MarketOrder>();
            requestItems = new List<MarketOrder>();
        }
    }
}
