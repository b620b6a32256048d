/*
 * Serializable resource requirement that is met when one stat from ItemStatsManager reaches Count.
 * The flags choose which stat is read, checked in a fixed priority order, and GetProgress pairs
 * that same stat with Count. FromIResourceMilestoneRequirement copies any implementation of the
 * interface field by field into this concrete type.
 */
using System.Linq;
using RensaTro.Items;
using ModCore;
using UnityEngine;
using ResourceBase = RensaTro.Items.ResourceBase;

[System.Serializable]
public class ResourceMilestoneRequirement : IResourceMilestoneRequirement {
    [field: SerializeField]
    public bool IsGold { get; private set; }

    [field: SerializeField]
    public bool AllTimeStat { get; private set; }

    [field: SerializeField]
    public bool BuySell { get; private set; }

    [field: SerializeField]
    public bool AnyMaterial { get; private set; }

    [field: SerializeField]
    public ResourceFilterOption FilterOn { get; private set; }

    [field: SerializeField]
    public bool AnyItem { get; private set; }

    public IResourceBase Resource {
        get { return InternalResource; }
    }

    [field: SerializeField]
    public ResourceBase InternalResource { get; private set; }

    [field: SerializeField]
    public int Count { get; private set; }

    [field: SerializeField]
    public int Timeframe { get; private set; }

    public ResourceMilestoneRequirement(bool isGold, bool allTimeStat, bool buySell, bool anyMaterial, ResourceFilterOption filterOn,
        bool anyItem, IResourceBase resource, int count, int timeframe) {
        IsGold = isGold;
        AllTimeStat = allTimeStat;
        BuySell = buySell;
        AnyMaterial = anyMaterial;
        FilterOn = filterOn;
        AnyItem = anyItem;
        // The resource is stored as the concrete ResourceBase, which is the type the serialized
        // field holds.
        InternalResource = ResourceBase.FromIResourceBase(resource);
        Count = count;
        Timeframe = timeframe;
    }

    public bool HasAllRequirements() {
        // Reaching or passing Count meets the requirement: a stat of 120 against Count 100 is met.
        return GetCount() >= Count;
    }

    public (int, int) GetProgress() {
        return (GetCount(), Count);
    }

    /// <summary>
    /// Priority order: a nonzero Timeframe wins over every other flag, then IsGold, then BuySell,
    /// then AllTimeStat, and the current stat otherwise. For example, with IsGold and AllTimeStat
    /// both set and Timeframe 0, the gold stat is returned.
    /// </summary>
    private int GetCount() {
        if (Timeframe != 0 && AnyItem) {
            // With AnyItem set, no resource is passed, so the history is not limited to one item.
            return MonoSingleton<ItemStatsManager>.Instance.GetHistoryTimeStat(null, default, Timeframe);
        }
        else if (Timeframe != 0) {
            return MonoSingleton<ItemStatsManager>.Instance.GetHistoryTimeStat(InternalResource, AnyMaterial, default, Timeframe);
        }

        if (IsGold) {
            // FilterOn Resources reads the Sell history and every other filter option reads the
            // Buy history; the two BuySell branches below use the same mapping.
            var buyType = FilterOn == ResourceFilterOption.Resources ? BuyHistoryType.Sell : BuyHistoryType.Buy;
            return MonoSingleton<ItemStatsManager>.Instance.GetGoldStat(buyType);
        }

        if (BuySell && AnyItem) {
            var buyType = FilterOn == ResourceFilterOption.Resources ? BuyHistoryType.Sell : BuyHistoryType.Buy;
            return MonoSingleton<ItemStatsManager>.Instance.GetTotalBuySellStat(buyType);
        }

        if (BuySell) {
            var buyType = FilterOn == ResourceFilterOption.Resources ? BuyHistoryType.Sell : BuyHistoryType.Buy;
            return MonoSingleton<ItemStatsManager>.Instance.GetBuySellStat(InternalResource, buyType, AnyMaterial);
        }

        if (AllTimeStat && AnyItem) {
            return MonoSingleton<ItemStatsManager>.Instance.GetAllTimeTotalAmount();
        }

        if (AllTimeStat) {
            return MonoSingleton<ItemStatsManager>.Instance.GetAllTimeStat(InternalResource, AnyMaterial);
        }


        // Fallback when no flag applies: the current amount of InternalResource, with AnyMaterial
        // not taken into account.
        return MonoSingleton<ItemStatsManager>.Instance.GetCurrentStat(InternalResource);
    }

    public static ResourceMilestoneRequirement FromIResourceMilestoneRequirement(IResourceMilestoneRequirement resourceMilestoneRequirement) {
        return new ResourceMilestoneRequirement(resourceMilestoneRequirement.IsGold, resourceMilestoneRequirement.AllTimeStat,
            resourceMilestoneRequirement.BuySell, resourceMilestoneRequirement.AnyMaterial,
            resourceMilestoneRequirement.FilterOn, resourceMilestoneRequirement.AnyItem,
            resourceMilestoneRequirement.Resource, resourceMilestoneRequirement.Count, resourceMilestoneRequirement.Timeframe);
    }
}
