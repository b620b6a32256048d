/*
 * The save shape for FactionManager: the faction definitions plus both sold-item tables, stored as
 * lists of (resource, (first element, count)) pairs. The constructor copies the dictionary's
 * values into a new list, while the definitions themselves stay shared.
 */
using RensaTro.Enums;
using RensaTro.Items;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;


[Serializable]
public class FactionSaveData
{
    public List<FactionDefinition> Factions { get; set; }
    public List<(ResourceBase resource, (int toleranceBuffer, int count))> SoldPlayerItems { get; set; }
    public List<(ResourceBase resource, (int toleranceBuffer, int count))> SoldFactionItems { get; set; }

    public FactionSaveData()
    {

    }


    public FactionSaveData(Dictionary<Faction, FactionDefinition> factions, List<(ResourceBase resource, (int toleranceBuffer, int count))> soldPlayerItems, List<(ResourceBase resource, (int toleranceBuffer, int count))> soldFactionItems)
    {
        Factions = factions.Values.ToList();
        SoldPlayerItems = soldPlayerItems;
        SoldFactionItems = soldFactionItems;
    }



}
