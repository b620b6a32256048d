/*
 * Keeps a capped, per-marketplace log of buy and sell records in a singleton, and saves and loads
 * that log through the save system. AddHistoryOrder is the single place records enter:
 * AddHistoryOrders and OnLoad both go through it. As a result, loaded records are also capped and
 * also raise BuyHistoryAdded. BuyHistorySaveData only wraps the dictionary so it can be saved.
 */
using RensaTro;
using RensaTro.Items;


using System;
using System.Collections.Generic;


using UnityEngine;

[Serializable]
public class BuyHistorySaveData
{
    /// <summary>
    /// Keyed by marketplace id; each list runs from oldest to newest.
    /// </summary>
    public Dictionary<Guid, List<BuyHistoryItem>> HistoryItems { get; set; }
    public BuyHistorySaveData() { }

    public BuyHistorySaveData(Dictionary<Guid, List<BuyHistoryItem>> historyItems)
    {
        HistoryItems = historyItems;
    }
}

[Serializable]
public class BuyHistoryItem
{
    public BuyHistoryType Type { get; set; }
    public int Quantity { get; set; }
    public int GoldCost { get; set; }
    public ResourceBase ResourceDef { get; set; }

    public BuyHistoryItem() { }

    public BuyHistoryItem(BuyHistoryType type, int quantity, int goldCost, ResourceBase resourceDef)
    {
        Type = type;
        Quantity = quantity;
        GoldCost = goldCost;
        ResourceDef = resourceDef;
    }
}

public class BuyHistoryManager : MonoBehaviour, RensaTro.SaveSystem.ISaveSystemEntity
{
    public static BuyHistoryManager Instance;

    public Dictionary<Guid, List<BuyHistoryItem>> History { get; set; } = new Dictionary<Guid, List<BuyHistoryItem>>();

    /// <summary>
    /// This cap applies per marketplace. At 50 entries, adding one removes index 0 first, so the
    /// list stays at 50.
    /// </summary>
    public int maxPerMarketplace = 50;

    public event EventHandler<(Guid, BuyHistoryItem)> BuyHistoryAdded;

    void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		} else if (Instance != this)
		{
			// A later duplicate destroys its own GameObject, so Instance keeps pointing at the
			// first manager.
			Destroy(gameObject);
		}
	}

    /// <summary>
    /// For a known id this returns the stored list itself, not a copy. For an unknown id it returns
    /// a new empty list that is not added to History.
    /// </summary>
    internal List<BuyHistoryItem> GetForMarketPlace(Guid id)
    {
        if (History.ContainsKey(id))
            return History[id];
        return new();
    }

    public void AddHistoryOrder(Guid marketPlaceId, BuyHistoryItem order)
    {
        if (History.ContainsKey(marketPlaceId))
        {
            if (History[marketPlaceId].Count >= maxPerMarketplace)
                History[marketPlaceId].RemoveAt(0);

            History[marketPlaceId].Add(order);
        }
        else
        {
            // A marketplace's first record creates its list with that single entry.
            History.Add(marketPlaceId, new() { order });
        }

        // The event fires for every record, whichever marketplace it belongs to, so listeners
        // filter by the Guid.
        BuyHistoryAdded?.Invoke(this, (marketPlaceId, order)); 

    }

    public void AddHistoryOrders(Guid marketPlaceId, List<BuyHistoryItem> orders)
    {
        foreach (var order in orders)
        {
            AddHistoryOrder(marketPlaceId, order);
        }
    }

    /// <summary>
    /// Loaded records are appended to whatever History already holds rather than replacing it, and
    /// each one raises BuyHistoryAdded.
    /// </summary>
    public void OnLoad(RensaTro.SaveSystem.SaveData saveData)
    {
        foreach (var marketId in saveData.buyHistory.HistoryItems.Keys)
        {
            AddHistoryOrders(marketId, saveData.buyHistory.HistoryItems[marketId]);
        }
    }

    public object OnSave()
    {
        // The live History dictionary is wrapped by reference, not copied.
        return new BuyHistorySaveData(History);
    }
}
