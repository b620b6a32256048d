/*
 * Keeps game-wide item tallies and per-building production statistics, and saves and restores
 * them. Item changes go through UpdateItemStat and UpdateBuySellStat into two string-keyed
 * tallies: a current tally that rises and falls, and an all-time tally that only gains. Buy and
 * sell calls also write keys with a suffix and a gold total. Building events update BuildingStats
 * counters and add a tick-stamped entry to a rolling history, which is pruned to the last day of
 * ticks before each write or read. OnSave and OnLoad move all four collections through
 * ItemStatsSaveData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Items;
using RensaTro.SaveSystem;
using RensaTro.UI;
using Economy;

public class ItemStatsManager : MonoSingleton<ItemStatsManager>, ISaveSystemEntity
{
    /// <summary>
    /// Raised with the building's id after a building stat update, so listeners can refresh that
    /// building.
    /// </summary>
    public EventHandler<Guid> BuildingStatChanged;
    private readonly string buySuffix = "_Bought";
    private readonly string sellSuffix = "_Sold";
    private readonly string totalGoldKey = "TotalGold";
    /// <summary>
    /// History entries more than this many ticks behind the current tick are dropped; it is counted
    /// as a day of seconds, which treats one tick as one second.
    /// </summary>
    private readonly uint historyTickCutoff = 24 * 60 * 60; //Seconds in a day
    /// <summary>
    /// Keys are item key, building id and the tick the amount was recorded at; several creations of
    /// the same item by one building in one tick add into one entry.
    /// </summary>
    private Dictionary<Tuple<string, Guid, int>, int> historyItemStats = new();

    private Dictionary<Guid, BuildingStats> buildingStats = new();
    private Dictionary<string, int> currentItemStats = new();
    private Dictionary<string, int> allTimeItemStats = new();

    private void CallBuildingStatsChanged(Guid buildingId)
    {
        BuildingStatChanged?.Invoke(this, buildingId);
    }

    /// <summary>
    /// Adds amount to the current tally, creating the key at amount if it is absent; only positive
    /// amounts reach the all-time tally, so after +8 and -3 a key holds current 5 and all-time 8.
    /// </summary>
    private void UpdateStat(string key, int amount)
    {
        // As current stats may goes up and down, only update all items if it went up
        if (currentItemStats.ContainsKey(key))
        {
            var temp = currentItemStats[key] + amount;
            currentItemStats[key] = temp;
        }
        else
        {
            currentItemStats.Add(key, amount);
        }

        if (amount <= 0) //Don't update if a resource was taken away
        {
            return;
        }

        UpdateAllTimeStat(key, amount);
    }

    private void UpdateAllTimeStat(string key, int amount)
    {
        if (allTimeItemStats.ContainsKey(key))
        {
            allTimeItemStats[key] = allTimeItemStats[key] + amount;
        }
        else
        {
            allTimeItemStats.Add(key, amount);
        }
    }

    /// <summary>
    /// Records under the item's specific key and, for a combined item whose type key differs, under
    /// its type key too, so specific and any-material queries both see it; the tutorial then checks
    /// its progress.
    /// </summary>
    public void UpdateItemStat(ResourceBase item, int amount)
    {
        var key = GetKeyForItem(item, false);
        UpdateStat(key, amount);
        var newKey = GetKeyForItem(item, true);
        if (newKey != key)
        {
            UpdateStat(newKey, amount); // Update the generic stat too
        }

        MonoSingleton<TutorialManager>.Instance?.CheckProgress();
    }

    /// <summary>
    /// A sale or purchase touches the item key, the item key plus suffix, the type key and its
    /// suffixed twin when they differ, and the suffixed gold key, which gets totalPrice. Selling 3
    /// of a plain item for 30 adds 3 to the id key and to id_Sold, and adds 30 to TotalGold_Sold.
    /// </summary>
    public void UpdateBuySellStat(ResourceBase item, int amount, int totalPrice, BuyHistoryType buyType)
    {
        var key = GetKeyForItem(item, false);
        var postFix = buyType == BuyHistoryType.Sell ? sellSuffix : buySuffix;

        UpdateStat(key, amount);
        var fullKey = key + postFix;
        UpdateStat(fullKey, amount);

        var newKey = GetKeyForItem(item, true);
        if (newKey != key)
        {
            UpdateStat(newKey, amount); // Update the generic stat too
            UpdateStat(newKey + postFix, amount); // Update the generic stat too
        }

        var goldKey = totalGoldKey + (buyType == BuyHistoryType.Sell ? sellSuffix : buySuffix);
        UpdateStat(goldKey, totalPrice);

        MonoSingleton<TutorialManager>.Instance?.CheckProgress();
    }

    private void UpdateHistoryStat(ResourceBase item, Guid buildingKey, int amount)
    {
        // Pruning before each write keeps the history limited to the cutoff window.
        PurgeOldHistoryStat();
        
        var key = Tuple.Create(GetKeyForItem(item, false), buildingKey, TickManager.Instance.CurrentTick);
       
        if (historyItemStats.ContainsKey(key))
        {
            historyItemStats[key] += amount;
        }
        else
        {
            historyItemStats.Add(key, amount);
        }
    }

    private void PurgeOldHistoryStat()
    {
        // Entries at exactly the cutoff tick are kept: at tick 100000 the cutoff is 13600, and
        // before tick 86400 the clamp keeps it at 0, so nothing is dropped.
        var cutoff = Math.Max(0, TickManager.Instance.CurrentTick - historyTickCutoff); //Clamp it at 0 so we don't go in to the negative ticks
        // Builds a new filtered dictionary rather than removing entries while enumerating the old
        // one.
        historyItemStats = historyItemStats.Where(pair => pair.Key.Item3 >= cutoff).ToDictionary(kv => kv.Key, kv => kv.Value);   
    }

    /// <summary>
    /// With anyMaterial, a combined item uses its type id. Otherwise a combined item whose type is
    /// not None uses its hash code, which separates combinations of the same type. Anything else
    /// uses its specific type id. A non-combined item gets the same key either way, which is why
    /// callers compare the two keys before writing twice.
    /// </summary>
    private string GetKeyForItem(ResourceBase item, bool anyMaterial)
    {
        if (anyMaterial && item.Combined)
        {
            return item.ItemTypeId.ToString();
        }

        if (item.Combined && item.ItemTypeId != RensaTro.Enums.ItemType.None)
        {
            return item.GetHashCode().ToString();
        }

        return item.SpecificItemTypeId.ToString();
    }

    public int GetCurrentStat(ResourceBase item, bool anyMaterial = false)
    {
        var key = GetKeyForItem(item, anyMaterial);

        return GetCurrentStat(key);
    }

    private int GetCurrentStat(string key)
    {
        // A missing key counts as zero instead of throwing.
        if (!currentItemStats.ContainsKey(key))
        {
            return 0;
        }

        return currentItemStats[key];
    }

    /// <summary>
    /// Reads the all-time tally, so the result is the total ever bought or sold and is not lowered
    /// by later losses.
    /// </summary>
    public int GetBuySellStat(ResourceBase item, BuyHistoryType buyType, bool anyMaterial = false)
    {
        var key = GetKeyForItem(item, anyMaterial);

        var fullKey = key + (buyType == BuyHistoryType.Sell ? sellSuffix : buySuffix);
        return GetAllTimeStat(fullKey);
    }

    public int GetGoldStat(BuyHistoryType buyType)
    {
        var key = totalGoldKey + (buyType == BuyHistoryType.Sell ? sellSuffix : buySuffix);
        return GetAllTimeStat(key);
    }

    private int GetAllTimeStat(string key)
    {
        if (!allTimeItemStats.ContainsKey(key))
        {
            return 0;
        }

        return allTimeItemStats[key];
    }

    public int GetAllTimeStat(ResourceBase item, bool anyMaterial = false)
    {
        var key = GetKeyForItem(item, anyMaterial);

        return GetAllTimeStat(key);
    }

    /// <summary>
    /// Each filter is skipped at its default: a null resource, an empty building id or a timeframe
    /// of 0. Since the history is already pruned, timeframe 0 sums the last day. At tick 5000 with
    /// timeframe 3600, entries from tick 1400 onward count.
    /// </summary>
    public int GetHistoryTimeStat(string resourceKey = null, Guid buildingKey = default, int timeframe = 0)
    {
        PurgeOldHistoryStat();

        var cutoff = Math.Max(0, TickManager.Instance.CurrentTick - timeframe); //Clamp it at 0 so we don't go in to the negative ticks
        return historyItemStats.Where(kv =>
        {
            if (resourceKey != null && kv.Key.Item1 != resourceKey) return false;
            if (buildingKey != Guid.Empty && kv.Key.Item2 != buildingKey) return false;
            if (timeframe != 0 && (kv.Key.Item3 < cutoff)) return false;
            return true;
        }).Sum(kv => kv.Value);
    }

    public int GetHistoryTimeStat(ResourceBase item, bool anyMaterial, Guid buildingKey = default, int timeframe = 0)
    {
        // If any internal material translates to "None", the any-material key is used, so a
        // combined item is looked up by its type key.
        if (item.InternalMaterialItemTypeIds.Select(materialId => EntityIdTranslator.TranslateGuidToMaterialItemType(materialId)).Contains("None"))
        {
            anyMaterial = true;
        }
        var key = GetKeyForItem(item, anyMaterial);
        return GetHistoryTimeStat(key, buildingKey, timeframe);
    }


    /// <summary>
    /// Custom stats skip the current tally and go straight to all-time; unlike UpdateStat, negative
    /// amounts are added here too.
    /// </summary>
    public void UpdateCustomStat(string key, int amount)
    {
        UpdateAllTimeStat(key, amount);
    }

    public int GetCustomStat(string key)
    {
        return GetAllTimeStat(key);
    }

    public int GetAllTimeTotalAmount()
    {
        // Only plain item keys count; the gold keys, the buy and sell twins, the generic type keys
        // and the custom stats would otherwise add other numbers or the same items twice.
        return allTimeItemStats.Where(x => !x.Key.StartsWith(totalGoldKey) && !x.Key.EndsWith(sellSuffix) && !x.Key.EndsWith(buySuffix) && IsPlainItemKey(x.Key)).Sum(x => x.Value);
    }

    internal int GetCurrentTotalAmount()
    {
        // Only plain item keys count; the gold keys, the buy and sell twins and the generic type
        // keys would otherwise add the same items twice.
        return currentItemStats.Where(x => !x.Key.StartsWith(totalGoldKey) && !x.Key.EndsWith(sellSuffix) && !x.Key.EndsWith(buySuffix) && IsPlainItemKey(x.Key)).Sum(x => x.Value);
    }

    internal int GetTotalBuySellStat(BuyHistoryType buyType)
    {
        var suffix = buyType == BuyHistoryType.Sell ? sellSuffix : buySuffix;
        // Strips the suffix and tests what remains, so only id_Bought or id_Sold style keys are
        // summed and the type-level twins are left out.
        return allTimeItemStats.Where(x => !x.Key.StartsWith(totalGoldKey) && x.Key.EndsWith(suffix) && IsPlainItemKey(x.Key.Remove(x.Key.Length - suffix.Length))).Sum(x => x.Value);
    }

    /// <summary>
    /// Item keys are ids; a combined item is counted once more under its item type id, which the
    /// totals leave out.
    /// </summary>
    private static bool IsPlainItemKey(string key) =>
        long.TryParse(key, out var id) && EntityIdTranslator.TranslateGuidToItemType(id) == "Invalid";

    /// <summary>
    /// Returns the stored instance itself, after overwriting its ItemsCreatedInTimeframe with
    /// history summed over every resource of this building in the last timeframe ticks.
    /// </summary>
    public BuildingStats GetStatsForBuilding(Guid key, int timeframe = 60 * 60 /*1 hour by default*/)
    {
        if (!buildingStats.ContainsKey(key))
            return null;
        var stat = buildingStats[key];
        stat.ItemsCreatedInTimeframe = GetHistoryTimeStat(null, key, timeframe);
        return stat;
    }

    public void BuildingItemCreated(Guid key, ResourceBase resource, int count)
    {
        var stat = CreateBuildingStatIfNotExists(key);

        UpdateHistoryStat(resource, key, count);

        // UpdateAverage runs before the counters and LastTickCreated change, so it sees the
        // previous creation tick and the previous count.
        stat.UpdateAverage(TickManager.Instance.CurrentTick);

        stat.ItemsCreated += count;
        stat.ItemsCreatedForSelectedItem += count;

        // Gold earned is valued at the economy's buy price for the created items.
        var gold = MonoSingleton<EconomyService>.Instance.CalculateBuyPriceForItem(resource, count);
        stat.TotalGoldEarned += gold;
        stat.TotalGoldEarnedForSelectedItem += gold;
        stat.LastTickCreated = TickManager.Instance.CurrentTick;

        CallBuildingStatsChanged(key);
    }

    public void BuildingItemChanged(Guid key, ResourceBase resource)
    {
        var stat = CreateBuildingStatIfNotExists(key);
        // Choosing a different resource resets the per-item counters and the average, and stamps
        // LastTickCreated with the current tick so the next interval counts from the switch;
        // choosing the same one again only raises the event.
        if (stat.ItemSelected == null || stat.ItemSelected != resource)
        {
            stat.ItemSelected = resource;
            stat.ItemsCreatedForSelectedItem = 0;
            stat.TotalGoldEarnedForSelectedItem = 0;
            stat.AverageTicksToCreate = 0;
            stat.LastTickCreated = TickManager.Instance.CurrentTick;
        }

        CallBuildingStatsChanged(key);
    }

    public void WorkerVisitedBuilding(Guid key)
    {
        var stat = CreateBuildingStatIfNotExists(key);

        stat.WorkersVisited++;
        buildingStats[key] = stat;
        
        CallBuildingStatsChanged(key);
    }

    private BuildingStats CreateBuildingStatIfNotExists(Guid key)
    {
        if (buildingStats.ContainsKey(key))
        {
            return buildingStats[key];
        }

        // A new entry starts with the resource of the building's selected recipe, or null when
        // there is none.
        var building = GridManager.GridBuilder.GetBuildingGridObjectForId(key).Instance.GetComponent<BaseBuilding>();
        // create new entry
        var newStat = new BuildingStats { ItemSelected = building?.SelectedRecipe?.InternalResource, AverageTicksToCreate = 0 };
        buildingStats[key] = newStat;
        return newStat;
    }

    #region Load + save

    public object OnSave()
    {
        var itemScoreStats = this.historyItemStats.Select(kv => new HistoryStats(kv.Key, kv.Value)).ToList();

        var saveData = new ItemStatsSaveData(currentItemStats, allTimeItemStats, itemScoreStats, buildingStats);
        return saveData;
    }

    public void OnLoad(SaveData saveData)
    {
        // Replaces the live collections with the loaded ones rather than merging them.
        currentItemStats = saveData.itemStats.CurrentItems;
        allTimeItemStats = saveData.itemStats.AllTimeItems;
        // Rebuilds the tuple keys from the flat HistoryStats records written by OnSave.
        historyItemStats = saveData.itemStats.HistoryItemStats.ToDictionary(s => new Tuple<string, Guid, int>(s.resourceKey, s.buildingKey, s.tick), s => s.amount);
        buildingStats = saveData.itemStats.BuildingStats;
    }

    #endregion
}

public class ItemStatsSaveData
{
    public Dictionary<string, int> CurrentItems { get; set; }
    public Dictionary<string, int> AllTimeItems { get; set; }
    
    public List<HistoryStats> HistoryItemStats { get; set; }
    public Dictionary<Guid, BuildingStats> BuildingStats { get; set; }

    public ItemStatsSaveData() { }

    public ItemStatsSaveData(Dictionary<string, int> currentItems,
        Dictionary<string, int> allTimeItems,
        List<HistoryStats> historyItemStats,
        Dictionary<Guid, BuildingStats> buildingStats)
    {
        this.CurrentItems = currentItems;
        this.AllTimeItems = allTimeItems;
        this.HistoryItemStats = historyItemStats;
        this.BuildingStats = buildingStats;
    }
}

/// <summary>
/// Per-building counters; the ForSelectedItem fields and the average reset whenever the building's
/// selected resource changes.
/// </summary>
public class BuildingStats
{
    public int TotalGoldEarned { get; set; }
    public int TotalGoldEarnedForSelectedItem { get; set; }
    public int AverageTicksToCreate { get; set; }
    public int ItemsCreated { get; set; }

    public int LastTickCreated { get; set; }
    public int ItemsCreatedForSelectedItem { get; set; }
    public int ItemsCreatedInTimeframe { get; set; }

    public int WorkersVisited { get; set; }
    public ResourceBase ItemSelected { get; set; }

    /// <summary>
    /// Keeps a running mean in whole ticks with integer division. With average 10, count 2, last
    /// creation at tick 100 and now 130: (10*1+30)/2 = 20. It skips when there was no earlier
    /// creation or the count is zero, as for the first item after a selection change.
    /// </summary>
    public void UpdateAverage(int currentTick)
    {
        if (LastTickCreated == 0 || ItemsCreatedForSelectedItem == 0)
        {
            return;
        }

        var timeTaken = currentTick - LastTickCreated; //length between the last event and now
        //avg' = (avg*(newitemscreated-1)+newtimetaken)/newitemscreated
        AverageTicksToCreate = (AverageTicksToCreate * (ItemsCreatedForSelectedItem - 1) + timeTaken) / ItemsCreatedForSelectedItem;
    }
}

/// <summary>
/// Flat, serializable form of one history entry, with the tuple key stored as separate fields.
/// </summary>
[Serializable]
public struct HistoryStats
{
    public string resourceKey;
    public Guid buildingKey;
    public int tick;
    public int amount;

    public HistoryStats(string resourceKey, Guid buildingKey, int tick, int amount)
    {
        this.resourceKey = resourceKey;
        this.buildingKey = buildingKey;
        this.tick = tick;
        this.amount = amount;
    }

    public HistoryStats(Tuple<string, Guid, int> key, int value) : this(key.Item1, key.Item2, key.Item3, value)
    {
    }
}
