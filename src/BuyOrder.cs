/*
 * Describes a standing order that makes one marketplace building buy a list of resources on a tick
 * countdown. The serializable fields carry the order's settings, while the live building reference
 * is not serialized and has to be looked up again from BuildingId.
 */
using System;
using System.Collections.Generic;
using RensaTro.Buildings;
using static RensaTro.GridMap.Scripts.GridBuilder;
using RensaTro.Items;

[Serializable]
public class BuyOrder
{
    /// <summary>
    /// Skipped by serialization, so it is null after loading until FetchBuildingReferenceForId
    /// runs.
    /// </summary>
    [NonSerialized] public MarketPlace building;

    public Guid Id { get; set; }
    public Guid BuildingId { get; set; }
    public string Name { get; set; }
    public bool Active { get; set; }
    public int MaxQuantity { get; set; }
    public int TicksRequired { get; set; }
    /// <summary>
    /// Counts down by one per tick; the order buys when it reaches 0.
    /// </summary>
    public int TicksUntilNextBuy { get; set; }
    public List<ResourceRequirement> OrderItems { get; set; } = new List<ResourceRequirement>();

    public BuyOrder()
    {
    }

    public BuyOrder(Guid buildingId, string name, bool active, int maxQuantity, int ticksRequired,
        List<ResourceRequirement> item)
    {
        Id = Guid.NewGuid();
        BuildingId = buildingId;
        Name = name;
        Active = active;
        MaxQuantity = maxQuantity;
        TicksRequired = ticksRequired;
        TicksUntilNextBuy = 0;
        OrderItems = item;
        FetchBuildingReferenceForId();
    }

    public void FetchBuildingReferenceForId()
    {
        GridObject building = GridManager.GridBuilder.GetBuildingGridObjectForId(BuildingId);
        this.building = building.Instance.GetComponent<MarketPlace>();
    }
}
