/*
 * Met once the custom stat named by StatsKey reaches Quantity. There is no constructor, so both
 * values come only from serialized data.
 */
using System;
using UnityEngine;
using ModCore;

[Serializable]
public class StatsKeyRequirement : IStatsKeyRequirement
{
    [field: SerializeField] public string StatsKey { get; private set; }
    [field: SerializeField] public int Quantity { get; private set; }

    #region Implementation of IMilestoneRequirement

    public bool HasAllRequirements()
    {
        return ItemStatsManager.Instance.GetCustomStat(StatsKey) >= Quantity;
    }

    public (int current, int max) GetProgress()
    {
        // Unlike the road and worker requirements, the current value is not capped, so it can
        // exceed max.
        return (ItemStatsManager.Instance.GetCustomStat(StatsKey), Quantity);
    }

    #endregion
}
