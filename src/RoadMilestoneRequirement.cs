/*
 * A milestone requirement that counts roads on the current grid. The flags pick one counting mode
 * in GetCount. HasAllRequirements compares that count with Count, and GetProgress reports it
 * capped at Count. FromIRoadMilestoneRequirement copies any interface implementation into this
 * serializable type.
 */
using System;
using System.Linq;
using UnityEngine;
using ModCore;

[Serializable]
public class RoadMilestoneRequirement : IRoadMilestoneRequirement
{
    [field: SerializeField] public int Count { get; private set; }
    [field: SerializeField] public bool SpecificRoad { get; private set; }
    [field: SerializeField] public long RoadTypeId { get; private set; }
    [field: SerializeField] public bool RequireCountForEachRoad { get; private set; }
    [field: SerializeField] public bool OnlyBridges { get; private set; }

    public RoadMilestoneRequirement(int count, bool specificRoad, long roadTypeId, bool requireCountForEachRoad, bool onlyBridges)
    {
        Count = count;
        SpecificRoad = specificRoad;
        RoadTypeId = roadTypeId;
        RequireCountForEachRoad = requireCountForEachRoad;
        OnlyBridges = onlyBridges;
    }

    #region Implementation of IMilestoneRequirement

    public bool HasAllRequirements()
    {
        return GetCount() >= Count;
    }

    public (int current, int max) GetProgress()
    {
        int current = GetCount();
        // The count is capped for display. With Count 10, fourteen roads give (10, 10) and three
        // roads give (3, 10).
        return (current > Count ? Count : current, Count);
    }

    #endregion

    private int GetCount()
    {
        // With no grid the count is 0, so the requirement is unmet.
        if (GridManager.GridBuilder.grid == null)
            return 0;

        // total count of any road
        if (SpecificRoad == false && RequireCountForEachRoad == false && OnlyBridges == false)
            return GridManager.GridBuilder.grid.GetAllGridObjectsRoadsEnumerable().Count();

        // A road counts as a bridge only when its instance has a RoadOrientationManager that
        // reports IsBuiltOnWater. A missing instance or component counts as no bridge.
        if (SpecificRoad == false && RequireCountForEachRoad == false && OnlyBridges)
            return GridManager.GridBuilder.grid.GetAllGridObjectsRoadsEnumerable().Count(x => x.Instance?.GetComponent<Rotations.RoadOrientationManager>()?.IsBuiltOnWater() == true);

        // total count of specific road
        if (SpecificRoad && !OnlyBridges)
            return GridManager.GridBuilder.grid.GetAllGridObjectsRoadsEnumerable().Count(x => x.GridTypeDefinition is IRoadDefinition def && def.RoadTypeId == RoadTypeId);

        // RequireCountForEachRoad has no effect when SpecificRoad is set, because one of these two
        // branches always returns.
        if (SpecificRoad && OnlyBridges)
            return GridManager.GridBuilder.grid.GetAllGridObjectsRoadsEnumerable().Count(x => x.GridTypeDefinition is IRoadDefinition def && def.RoadTypeId == RoadTypeId && x.Instance?.GetComponent<Rotations.RoadOrientationManager>()?.IsBuiltOnWater() == true);

        // player must have roads of each type, the lowest count per type is used
        var group = GridManager.GridBuilder.grid.GetAllGridObjectsRoadsEnumerable().GroupBy(x => ((IRoadDefinition)x.GridTypeDefinition).RoadTypeId);

        // Reached only when SpecificRoad is false and RequireCountForEachRoad is true, and
        // OnlyBridges is ignored here. Every road type must appear at least once, and the smallest
        // group sets the count. With three types holding 5, 2 and 7 roads the result is 2; if any
        // type has no road, the result is 0.
        if (group.Count() >= RensaTro.Enums.RoadType.GetKeys().Count())
            return group.Min(x => x.Count());

        return 0;
    }

    public static RoadMilestoneRequirement FromIRoadMilestoneRequirement(IRoadMilestoneRequirement roadMilestoneRequirement)
    {
        return new RoadMilestoneRequirement(roadMilestoneRequirement.Count, roadMilestoneRequirement.SpecificRoad, roadMilestoneRequirement.RoadTypeId, roadMilestoneRequirement.RequireCountForEachRoad, roadMilestoneRequirement.OnlyBridges);
    }
}
