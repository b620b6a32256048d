/*
 * Runs the faction economy as a scene singleton. Start loads every faction asset, stores a clone
 * per Faction and hooks the daily tick. Each day restocks all stores and decays the sold-item
 * records. Supply for a resource mixes random demand shares, which drift day by day, with those
 * sold counts. Faction scores are clamped, turned into levels from -2 to 2 and normalised. OnSave
 * and OnLoad carry the faction definitions and both sold-item tables, but not the demand stats,
 * which are rebuilt lazily.
 */
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.SaveSystem;
using Economy;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class FactionManager : MonoSingleton<FactionManager>, ISaveSystemEntity
{
    [field: Header("Dynamic market settings")]
    [field: SerializeField] public float MinUsed { get; set; } = 0.65f;
    [field: SerializeField] public float MaxUsed { get; set; } = 1;

    [field: SerializeField] public float MinSold { get; set; } = 0.05f;
    [field: SerializeField] public float MaxSold { get; set; } = 0.3f;

    /// <summary>
    /// Stored as floats but cast to int when clamping, and used as floats in
    /// GetNormalizedFactionScore.
    /// </summary>
    [SerializeField] private float lowerScoreBound = -15000;
    [SerializeField] private float upperScoreBound = 15000;

    /// <summary>
    /// Keyed by Faction. The whole dictionary is replaced by OnLoad, and indexed directly by most
    /// getters, which throw for a missing key.
    /// </summary>
    private Dictionary<Faction, FactionDefinition> factions = new Dictionary<Faction, FactionDefinition>();

    /// <summary>
    /// One DemandStats per resource, created on first use in GetTotalSupplyForItem.
    /// </summary>
    private Dictionary<ResourceBase, DemandStats> _itemPrices { get; set; } = new Dictionary<ResourceBase, DemandStats>();

    /// <summary>
    /// The first tuple element is 1 when an entry is created and serves as the exponent for Decay.
    /// The count is the units sold by the player, or bought from factions on the next line.
    /// </summary>
    private Dictionary<ResourceBase, (int dayOfStock, int count)> soldPlayerItems = new();
    private Dictionary<ResourceBase, (int dayOfStock, int count)> soldFactionItems = new();




    private void Start()
    {
        // Loads assets tagged with both "faction" and "so" (Intersection mode) and blocks until
        // done. A second asset with the same Faction makes Add throw.
        Addressables.LoadAssetsAsync<FactionDefinition>(
            new List<string>
            {
            "faction",
            "so"
            },
            (FactionDefinition a) => { },
            Addressables.MergeMode.Intersection)
                .WaitForCompletion()
                .ToList()
                .ForEach(x => factions.Add(x.Faction, x.Clone() as FactionDefinition));
        // Subscribed after loading, so the daily tick never runs on an empty dictionary.
        MonoSingleton<DayNightManager>.Instance.DayChanged += OnDayChanged;
    }

    #region Dynamic price sim

    private void OnDayChanged(object sender, EventArgs e)
    {
        foreach (var faction in factions.Values)
        {
            foreach (var store in faction.Items)
            {
                // Restocks by MaxRegenAmountPerDay. Example: stock 8, regen 5, max 10 gives 13,
                // clamped to 10.
                var value = store.CurrentInStock + store.MaxRegenAmountPerDay;
                value = Mathf.Clamp(value, 0, store.MaxInStock);
                store.CurrentInStock = value;
            }
        }

        var playerItemsToRemove = new List<ResourceBase>();
        // The loop writes back into the dictionary, so it iterates a copy of the keys. Removals
        // are gathered and applied after the loop.
        foreach (var item in soldPlayerItems.Keys.ToList())
        {
            var values = soldPlayerItems[item];
            // values is a copy of the tuple, so the decayed count is written back to the dictionary.
            values.count = Decay(values.count, values.dayOfStock);
            soldPlayerItems[item] = values;
            // count is an int, so this matches only 0 or below.
            if (values.count <= .3f)
            {
                playerItemsToRemove.Add(item);
            }
        }

        playerItemsToRemove.ForEach(x => soldPlayerItems.Remove(x));

        var factionItemsToRemove = new List<ResourceBase>();
        foreach (var item in soldFactionItems.Keys.ToList())
        {
            var values = soldFactionItems[item];
            values.count = Decay(values.count, values.dayOfStock);
            soldFactionItems[item] = values;
            if (values.count <= .3f)
            {
                factionItemsToRemove.Add(item);
            }
        }

        factionItemsToRemove.ForEach(x => soldFactionItems.Remove(x));
    }


    /// <summary>
    /// With tick 1 and factor 0.1, about a tenth of the count goes each day and the rest is
    /// truncated, so a record with a positive count shrinks until it reaches zero.
    /// </summary>
    private int Decay(int startValue, int tick, float decayFactor = .1f)
    {
        // Example: 25 becomes 22.5, then 22. 9 becomes 8.1, then 8. 1 becomes 0.9, then 0, and the
        // record is removed the same day.
        return (int)(startValue * Math.Pow(1 - decayFactor, tick));
    }

    #endregion

    #region Faction Data

    public FactionDefinition GetFactionDefinition(Faction faction)
    {
        // Returns null for an unknown faction, unlike the direct-index getters below.
        return factions.ContainsKey(faction) ? factions[faction] : null;
    }

    public string GetFactionName(Faction faction)
    {
        var definition = GetFactionDefinition(faction);

        // Falls back to the enum name when no definition is loaded.
        return definition == null ? faction.ToString() : definition.FactionDetails.Name;
    }

    public int GetTotalPopulation()
    {
        return factions.Sum(x => x.Value.PopulationForDemand);
    }

    public List<FactionStoreDefinition> GetFactionStoreDefinitions(Faction faction)
    {
        return factions[faction].GetAvailableItems();
    }

    public FactionStoreDefinition GetStoreDefinitionForResource(Faction faction, ResourceBase resource)
    {
        // Compares each entry's material-specific InternalResource with resource using ==. First
        // throws if no entry matches.
        return factions[faction].Items.First(x => x.Resource.DuplicateForMaterial(x.MaterialItemTypeId).InternalResource == resource);
    }

    public int GetStockForItem(Faction faction, ResourceBase resource)
    {
        return GetStoreDefinitionForResource(faction, resource).CurrentInStock;
    }

    public void IncreaseFactionScore(Faction faction, int amount)
    {
        var value = factions[faction].FactionScore + amount;
        // Example: 14000 + 3000 gives 17000, clamped to 15000.
        value = Mathf.Clamp(value, (int)lowerScoreBound, (int)upperScoreBound);
        factions[faction].FactionScore = value;
    }

    public int GetDaysForShipments(Faction faction)
    {
        return factions[faction].ShippingTimeInDays;
    }

    public int GetFactionLevel(Faction faction)
    {
        // An unknown faction counts as score 0, level 0.
        return FactionScoreToLevel(GetFactionDefinition(faction)?.FactionScore ?? 0);
    }

    public float GetNormalizedFactionScore(Faction faction)
    {
        // Shifts the score by the size of the lower bound and divides by the span. With the
        // defaults, -15000 maps to 0, 0 maps to 0.5 and 15000 maps to 1.
        return (factions[faction].FactionScore + System.Math.Abs(lowerScoreBound)) / (upperScoreBound + System.Math.Abs(lowerScoreBound));
    }

    /// <summary>
    /// Upper ends are inclusive: -12000 gives -2, -4000 gives -1, 4000 gives 0, 12000 gives 1, and
    /// 12001 gives 2. This matches the -2 to 2 range of LevelRequirement.
    /// </summary>
    private int FactionScoreToLevel(int factionScore)
    {
        if (factionScore <= -12000)
        {
            return -2;
        }

        if (factionScore <= -4000)
        {
            return -1;
        }

        if (factionScore <= 4000)
        {
            return 0;
        }

        if (factionScore <= 12000)
        {
            return 1;
        }

        return 2;
    }

    public FactionDefinition GetBestFactionRelation()
    {
        // The Max is recomputed for each entry tested. On a tie, the first entry in dictionary
        // order wins, and an empty dictionary throws. GetWorstFactionRelation works the same way
        // with Min.
        return factions.First(x => x.Value.FactionScore == factions.Values.Max(t => t.FactionScore)).Value;
    }

    public FactionDefinition GetWorstFactionRelation()
    {
        return factions.First(x => x.Value.FactionScore == factions.Values.Min(t => t.FactionScore)).Value;
    }

    #endregion

    #region Iserialize Implementation

    public object OnSave()
    {
        // Both dictionaries are flattened into lists of pairs, since the save data stores lists.
        return new FactionSaveData(this.factions, SerializationHelpers.ConvertToList<ResourceBase, (int, int)>(soldPlayerItems), SerializationHelpers.ConvertToList<ResourceBase, (int, int)>(soldFactionItems));
    }

    public void OnLoad(SaveData saveData)
    {
        var factionSaveData = saveData.factionSaveData;
        // Rebuilds from the saved definitions themselves, not from clones of the assets. A
        // repeated Faction makes ToDictionary throw.
        factions = factionSaveData.Factions.ToDictionary(data => data.Faction, data => data);
        soldPlayerItems = SerializationHelpers.ConvertToDictionary<ResourceBase, (int, int)>(factionSaveData.SoldPlayerItems);
        soldFactionItems = SerializationHelpers.ConvertToDictionary<ResourceBase, (int, int)>(factionSaveData.SoldFactionItems);
    }
    #endregion



    internal float GetStockLevel(ResourceBase resource, Faction faction)
    {
        var store = GetStoreDefinitionForResource(faction, resource);
        // Example: 5 of 20 gives 0.25. MaxInStock 0 makes this a float division by zero.
        return (float)store.CurrentInStock / store.MaxInStock;
    }

    internal int GetPriceExpectation(ResourceBase resource, Faction? faction)
    {
        if (!_itemPrices.ContainsKey(resource))
        {
            // Call the calculate for price function there for saved in the dic
            MonoSingleton<EconomyService>.Instance.CalculateDynamicPriceForItem(resource, faction);
        }
        // Indexed directly, so this throws if the price calculation did not add the resource.
        var values = _itemPrices[resource];
        // InverseLerp clamps to 0..1 over the combined range, 0.7 to 1.3 by default. A combined
        // share of 1.0 gives 0.5, so the result is 0. 0.4 or below gives 1, above 0.6 gives -1.
        var percentage = Mathf.InverseLerp(MinSold + MinUsed, MaxSold + MaxUsed, values.OwnUsed + values.OwnSold);

        if (percentage <= 0.4f)
            return 1;

        if (percentage > 0.4f && percentage <= 0.6f)
            return 0;

        return -1;
    }

    private float ProgressOwnUsed(float currentOwnUsed)
    {
        // Maps the value to 0..1, draws a weighted step, and maps it back. Since Lerp clamps, the
        // result stays within MinUsed..MaxUsed.
        return Mathf.Lerp(MinUsed, MaxUsed, WeightedRandom(Mathf.InverseLerp(MinUsed, MaxUsed, currentOwnUsed)));
    }

    private float ProgressOwnSold(float currentOwnKept)
    {
        return Mathf.Lerp(MinSold, MaxSold, WeightedRandom(Mathf.InverseLerp(MinSold, MaxSold, currentOwnKept)));
    }

    /// <summary>
    /// With target 1, the Pow line leaves r2 unchanged. The result blends a fresh random r with
    /// current by the random weight r2. Example: current 0.8, r 0.2, r2 0.75 gives 0.25*0.2 +
    /// 0.75*0.8 = 0.65.
    /// </summary>
    private float WeightedRandom(float current)
    {
        var start = current;
        var target = 1f;
        var rnd = new System.Random();
        var r = rnd.NextDouble();
        var r2 = rnd.NextDouble();
        r2 = 1.0 - Math.Pow(1.0 - r2, target);
        var result = (1.0 - r2) * r + r2 * start;
        return (float)result;
    }


    internal int GetTotalSupplyForItem(ResourceBase resource, int totalDemand)
    {
        var currentDay = DayNightManager.Instance.DayNumber;
        if (_itemPrices.ContainsKey(resource))
        {
            var values = _itemPrices[resource];

            if (currentDay == values.LastDayCalculated)
            {
                // Supply is the rounded demand times both shares, plus the player's sold count,
                // minus the count bought from factions. Example: demand 100, shares 0.9 and 0.1,
                // player 20, factions 5 gives 115.
                return (int)Math.Round(totalDemand * (values.OwnSold + values.OwnUsed)) + GetPlayerStock(resource) - GetFactionsStock(resource);
            }
            else
            {
                // Catches up at most 10 days. A day number that went backwards gives zero steps
                // but still resets LastDayCalculated.
                var dayCount = Math.Min(Math.Max(0, currentDay - values.LastDayCalculated), 10);
                for (var i = 0; i < dayCount; i++)
                {
                    values.OwnUsed = ProgressOwnUsed(values.OwnUsed);
                    values.OwnSold = ProgressOwnSold(values.OwnSold);
                }
                values.LastDayCalculated = currentDay;
                _itemPrices[resource] = values;
                return (int)Math.Round(totalDemand * (values.OwnSold + values.OwnUsed)) + GetPlayerStock(resource) - GetFactionsStock(resource);
            }
        }
        else
        {
            var rnd = new System.Random();
            // The first request seeds today's stats from the configured ranges, so no drift runs
            // until a later day.
            var ownUsed = GPUInstancer.GPUInstancerUtility.Range(rnd, MinUsed, MaxUsed);
            var ownSold = GPUInstancer.GPUInstancerUtility.Range(rnd, MinSold, MaxSold);
            var values = new DemandStats(ownUsed, ownSold, currentDay);
            _itemPrices.Add(resource, values);
            return (int)Math.Round(totalDemand * (values.OwnSold + values.OwnUsed)) + GetPlayerStock(resource) - GetFactionsStock(resource);
        }
    }

    public void RemoveCountFromFactionStock(ResourceBase resource, Faction faction, int count)
    {
        // Stock is reduced with no floor, so it can drop below zero. The recorded purchase lowers
        // supply in GetTotalSupplyForItem.
        GetStoreDefinitionForResource(faction, resource).CurrentInStock -= count;
        if (soldFactionItems.ContainsKey(resource))
        {
            var (toleranceBuffer, soldCount) = soldFactionItems[resource];
            soldCount += count;
            soldFactionItems[resource] = (toleranceBuffer, soldCount);
        }
        else
        {
            // New records start with the Decay exponent 1. Existing records keep theirs and only
            // gain count.
            soldFactionItems.Add(resource, (1, count));
        }

    }

    public int GetPlayerStock(ResourceBase resource)
    {
        if (!soldPlayerItems.ContainsKey(resource))
        {
            return 0;
        }

        return soldPlayerItems[resource].count;
    }

    public int GetFactionsStock(ResourceBase resource)
    {
        if (!soldFactionItems.ContainsKey(resource))
        {
            return 0;
        }

        return soldFactionItems[resource].count;
    }

    public void AddPlayerStock(ResourceBase resource, int count)
    {

        // Player sales raise supply in GetTotalSupplyForItem until Decay wears the count down.
        if (soldPlayerItems.ContainsKey(resource))
        {
            var (toleranceBuffer, soldCount) = soldPlayerItems[resource];
            soldCount += count;
            soldPlayerItems[resource] = (toleranceBuffer, soldCount);
        }
        else
        {
            soldPlayerItems.Add(resource, (1, count));
        }
    }

    public List<ResourceDefinition> GetAllPossibleItemsForAllFactions()
    {
        // Returns each entry's base Resource, not the material duplicate. Resources offered by
        // several factions appear once per faction.
        return factions.SelectMany(x => x.Value.Items.Select(a => a.Resource)).ToList();
    }
}

/// <summary>
/// A reference type, so edits through a fetched instance change the stored stats.
/// </summary>
public class DemandStats
{
    /// <summary>
    /// OwnUsed and OwnSold are shares of total demand. Their sum scales demand in
    /// GetTotalSupplyForItem and GetPriceExpectation.
    /// </summary>
    public float OwnUsed { get; set; }
    public float OwnSold { get; set; }
    public int LastDayCalculated { get; set; }

    public DemandStats(float ownUsed, float ownSold, int lastDayCalculated)
    {
        OwnUsed = ownUsed;
        OwnSold = ownSold;
        LastDayCalculated = lastDayCalculated;
    }
}
