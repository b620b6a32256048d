/*
 * Holds one faction's shop and shipping setup as an editor asset: its Faction value, the store
 * entries it can ship, shipping time, cost, population weight and a runtime FactionScore.
 * GetAvailableItems filters the store by level.
 */
using RensaTro.Enums;
using RensaTro.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "Faction", menuName = "RensaTro/Faction/Faction")]
public class FactionDefinition : ScriptableObject
{
    [field: SerializeField] public Faction Faction { get; set; }
    /// <summary>
    /// A new FactionDetails is built on every read, so each access repeats all the localisation
    /// lookups.
    /// </summary>
    public FactionDetails FactionDetails => new(Faction);

    [field: Header("Shipment Inventory")]
    [field: SerializeField] public List<FactionStoreDefinition> Items { get; set; }

    [field: Header("Shipment Settings")]
    [field: SerializeField] public int ShippingTimeInDays { get; set; }
    [field: SerializeField] public int ShipmentCost { get; set; }

    [field: SerializeField] public int PopulationForDemand { get; set; }

    // Score between -15.000 and +15.000 where >0 resembles an alliance and <0 resembles a conflict
    public int FactionScore { get; set; }

    [field: Header("Princess Settings")]
    [field: SerializeField] private int MinimumFactionScoreForPrincessMarriage { get; set; }

    public List<FactionStoreDefinition> GetAvailableItems()
    {
        // Keeps entries whose LevelRequirement is at most the AllianceLevel of FactionDetails.
        // FactionDetails is rebuilt for each entry tested.
        return Items
            .Where(x => FactionDetails.AllianceLevel >= x.LevelRequirement)
            .ToList();
    }

    public object Clone()
    {
        // MemberwiseClone is shallow. The Items list and its store entries stay shared with the
        // source asset, so stock changes on the clone also show on the asset.
        return MemberwiseClone();
    }
    
}
