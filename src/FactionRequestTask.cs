/*
 * A timed request from a faction for a resource, with optional components, a price per item and a
 * reward. It counts delivered items against the requested count. Every update tick notifies
 * FactionRequestManager listeners, and Execute hands the task to the manager's FinishRequest.
 * OnSave and OnLoad exchange the fields as a positional object array, so both must keep the same
 * order.
 */
using RensaTro.Enums;
using RensaTro.Items;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Tasks;
using UnityEngine;

public class FactionRequestTask : TimeBasedTask
{
    public string title;
    public Faction faction;
    public ResourceRequirement requestedItem;
    public List<ResourceRequirement> requestedItemComponents;
    public int pricePerItem;
    public int reward;
    public int deliveredItemCount;

    public bool accepted;
    public int duration;
    
    public FactionRequestTask(
        Guid id, 
        TaskTimeUnit timeUnit, 
        int duration, 
        string title, 
        Faction faction, 
        ResourceRequirement requestedItem, 
        List<ResourceRequirement> requestedItemComponents, 
        int pricePerItem, 
        int reward) : base(id, timeUnit, duration)
    {
        this.title = title;
        this.faction = faction;
        this.requestedItem = requestedItem;
        // A null component list becomes empty, so GetComponents does not return null for tasks
        // built here.
        this.requestedItemComponents = requestedItemComponents ?? new List<ResourceRequirement>();
        this.pricePerItem = pricePerItem;
        this.reward = reward;
        this.duration = duration;
        deliveredItemCount = 0;
        accepted = false;
    }

    /// <summary>
    /// Leaves the fields at their defaults for OnLoad to fill.
    /// </summary>
    public FactionRequestTask() { }

    protected override void OnUpdate(object sender, EventArgs eventArgs)
    {
        base.OnUpdate(sender, eventArgs);
        // Raised on every tick, with the task as both sender and argument.
        MonoSingleton<FactionRequestManager>.Instance.factionRequestUpdated?.Invoke(this, this);
    }
    
    protected override void Execute()
    {
        MonoSingleton<FactionRequestManager>.Instance.FinishRequest(this);
    }
        
    public void FinishRequest() 
    {
        this.UnassignFromEvents();
    }

    public ResourceKeys GetItemKey()
    {
        // Unlike the getters below, this has no null guard and throws when requestedItem is null.
        return requestedItem.InnerResource.GetResourceKey();
    }

    public long GetItemType()
    {
        return requestedItem?.InnerResource?.ItemTypeId
            ?? (long) RensaTro.Enums.ItemType.None;
    }

    public long GetSpecificItemType()
    {
        return requestedItem?.InnerResource?.SpecificItemTypeId
            ?? (long) RensaTro.Enums.SpecificItemType.None;
    }

    public List<long> GetMaterialTypes()
    {
        return requestedItem?.InnerResource?.MaterialItemTypeIds ?? FactionRequestManager.EmptyMaterialTypeList;
    }

    public List<ResourceRequirement> GetComponents()
    {
        return requestedItemComponents;
    }

    public int RequestedItemCount()
    {
        // With no requested item, one unit is expected.
        return requestedItem?.Count ?? 1;
    }

    public bool AllItemsDelivered()
    {
        // Example: 5 requested and 5 delivered gives true.
        return this.RequestedItemCount() <= deliveredItemCount;
    }
    
    public override object[] OnSave()
    {
        // OnLoad reads these by index, so the two methods must keep the same order.
        return new object[] { title, faction, requestedItem, pricePerItem, reward, deliveredItemCount, accepted, duration, requestedItemComponents };
    }

    public override void OnLoad(object[] parameters)
    {
        title = (string)parameters[0];
        // Convert.ToInt32 accepts any numeric type. JSON deserialisation into object can return
        // integers as long.
        faction = (Faction)Convert.ToInt32(parameters[1]);
        requestedItem = (ResourceRequirement)parameters[2];
        pricePerItem = Convert.ToInt32(parameters[3]);
        reward = Convert.ToInt32(parameters[4]);
        deliveredItemCount = Convert.ToInt32(parameters[5]);
        accepted = (bool)parameters[6];
        duration = Convert.ToInt32(parameters[7]);
        requestedItemComponents = (List<ResourceRequirement>)parameters[8];
    }

}
