/*
 * Keeps the shipment list as pairs of an item-slot Guid and the requirement from that slot. Each
 * pair gets a ShipmentUIItem row with no faction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Items;
using UnityEngine;

public class ShipmentUIManager : BaseListSpawnerWindow<Tuple<Guid, ResourceRequirement>>
{
    private void Start()
    {
        ItemAdded += OnItemAddedToList;
        InitializeList(new List<Tuple<Guid, ResourceRequirement>>());
    }

    public void AddItem(Guid itemSlotGuid, ResourceRequirement item)
    {
        ListItems.Add(new Tuple<Guid, ResourceRequirement>(itemSlotGuid, item));
    }

    public void RemoveItem(Guid itemSlotGuid, ResourceRequirement item)
    {
        // Entries are matched by slot Guid, so the same resource from two slots stays as two rows.
        Tuple<Guid, ResourceRequirement> resourceRequirement = ListItems.FirstOrDefault(x => x.Item1 == itemSlotGuid);
        if (resourceRequirement != null)
        {
            ListItems.Remove(resourceRequirement);
        }
    }
    
    private void OnItemAddedToList(object sender, (Tuple<Guid, ResourceRequirement>, GameObject) e)
    {
        var shipmentItem = e.Item2.GetComponent<ShipmentUIItem>();
        shipmentItem.Init(e.Item1.Item2, null);
        // The remove button removes the pair by the Guid captured for this row.
        shipmentItem.removeButton.onClick.AddListener(() => RemoveItem(e.Item1.Item1, e.Item1.Item2));
    }

    public void Clear()
    {
        ListItems?.Clear();
    }


    private void OnDestroy()
    {
        ItemAdded -= OnItemAddedToList;
    }
}
