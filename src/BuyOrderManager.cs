/*
 * Keeps every buy order in one list, runs them on the global tick and persists them through the
 * save system. On each tick, an active order whose countdown is 0 buys those of its items that
 * would not push the marketplace's stock above MaxQuantity, then restarts the countdown; otherwise
 * its countdown drops by one. Adding an order with an existing Id updates that order in place, and
 * both adding and deleting raise BuyOrdersChanged. Loading looks up each order's building again
 * before adding the order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.SaveSystem;

public class BuyOrderManager : MonoSingleton<BuyOrderManager>, ISaveSystemEntity
{
    private List<BuyOrder> BuyOrders { get; } = new List<BuyOrder>();

    public event EventHandler BuyOrdersChanged;

    public List<BuyOrder> GetBuyOrdersForMarketplace(Guid id)
    {
        return BuyOrders.Where(x => x.BuildingId == id).ToList();
    }

    void Start()
    {
        EventManager.Instance.Tick += OnTick;
    }

    private void OnDestroy()
    {
        EventManager.Instance.Tick -= OnTick;
    }

    private void OnTick(object sender, EventArgs e)
    {
        foreach (var item in BuyOrders.Where(item => item.Active))
        {
            // When the countdown reaches zero the order buys, and the countdown starts again.
            if (item.TicksUntilNextBuy == 0)
            {
                var validOrders = item.OrderItems.Where(resource =>
                {
                    var storedItems = item.building.HowManyInInventory(resource);
                    var newTotal = storedItems + resource.Count;
                    // Example: stock 95, item count 10 and MaxQuantity 100 give 105, so that item
                    // is left out of this purchase.
                    bool allowed = newTotal <= item.MaxQuantity;
                    return allowed;
                }).ToList();
                item.building.Buy(validOrders);
                
                ItemStatsManager.Instance.UpdateCustomStat("items_bought_through_buyorders", validOrders.Sum(x => x.Count));
                // Resetting to TicksRequired rather than TicksRequired - 1 means an order buys
                // every TicksRequired + 1 ticks: with 3, it buys, then counts 3, 2, 1, 0 and buys
                // again on the fourth tick after.
                item.TicksUntilNextBuy = item.TicksRequired;
            }
            else
            {
                item.TicksUntilNextBuy--;
            }
        }
    }

    public void AddBuyOrder(BuyOrder order)
    {
        if (BuyOrders.Any(x => x.Id == order.Id))
        {
            var orderInDb = BuyOrders.First(x => x.Id == order.Id);
            orderInDb.Name = order.Name;
            orderInDb.Active = order.Active;
            orderInDb.MaxQuantity = order.MaxQuantity;
            orderInDb.TicksRequired = order.TicksRequired;
            // Editing an existing order restarts its countdown, so it buys on the next tick.
            orderInDb.TicksUntilNextBuy = 0;
            orderInDb.OrderItems = order.OrderItems;
        }
        else
        {
            BuyOrders.Add(order);
        }

        BuyOrdersChanged?.Invoke(this, null);
    }

    public void DeleteBuyOrder(Guid id)
    {
        var orderInDb = BuyOrders.FirstOrDefault(x => x.Id == id);
        if (orderInDb != null)
            BuyOrders.Remove(orderInDb);

        BuyOrdersChanged?.Invoke(this, null);
    }

    public void OnLoad(SaveData saveData)
    {
        saveData.buyorders.BuyOrders.ForEach(order =>
        {
            order.FetchBuildingReferenceForId();
            AddBuyOrder(order);
        });
    }

    public object OnSave()
    {
        return new BuyOrderSaveData(BuyOrders);
    }
}

[Serializable]
public class BuyOrderSaveData
{
    public List<BuyOrder> BuyOrders { get; set; }

    public BuyOrderSaveData()
    {
    }

    public BuyOrderSaveData(List<BuyOrder> buyOrders)
    {
        BuyOrders = buyOrders;
    }
}
