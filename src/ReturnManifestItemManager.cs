/*
 * Drives a window listing market orders to ship for a Faction, one row per resource. Adding or
 * removing a row hooks or unhooks that row's OrderChanged event. Every change recalculates item
 * cost, the faction's shipment cost, and a displayed value for the requirements held in the linked
 * shipment window. The ship button is enabled only while the player's gold covers item cost plus
 * shipment cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.UI;
using Economy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReturnManifestItemManager : BaseListSpawnerWindow<ResourceRequirement>
{
    [SerializeField]
    private TMP_Text buttonTotal;

    [SerializeField]
    private TMP_Text shipCostText;

    [SerializeField]
    private TMP_Text itemsCostText;

    [SerializeField]
    private TMP_Text itemReturnValue;

    [SerializeField]
    private Button shipButton;

    [SerializeField]
    private ShipmentUIManager shipmentsUIManager;

    [SerializeField]
    private Color normalColor;

    private bool _initialized;

    public Faction Faction { get; set; }

    private void Start()
    {
        ItemAdded += OnItemAddedToList;
        ItemRemoved += OnItemRemovedFromList;
        InitializeList(new List<ResourceRequirement>());
        _initialized = true;
    }

    public void AddItem(ResourceRequirement item)
    {
        // A resource already listed isn't added twice. Its row's quantity rises by one, whatever
        // Count the incoming item carries.
        if (ListItems.Any(x => x.InnerResource == item.InnerResource))
        {
            ResourceRequirement resourceRequirement = ListItems.FirstOrDefault(x => x.InnerResource == item.InnerResource);
            if (resourceRequirement == null)
            {
                return;
            }

            Entries[resourceRequirement].GetComponent<ReturnManifestItemUI>().AddQuantity(1);
        }
        else
        {
            ListItems.Add(item);
        }
    }

    public void RemoveItem(ResourceRequirement item)
    {
        ResourceRequirement resourceRequirement = ListItems.FirstOrDefault(x => x.InnerResource == item.InnerResource);
        if (resourceRequirement != null)
        {
            ListItems.Remove(resourceRequirement);
        }
    }

    private void OnItemAddedToList(object sender, (ResourceRequirement, GameObject) e)
    {
        var returnUI = e.Item2.GetComponent<ReturnManifestItemUI>();
        returnUI.Init(e.Item1, Faction);
        // The remove button captures this entry, and RemoveItem finds the listed entry with the
        // same resource.
        returnUI.removeButton.onClick.AddListener(() => RemoveItem(e.Item1));
        returnUI.OrderChanged += OnOrderChanged;
        CalculateTotalGold();

    }

    private void OnOrderChanged(object sender, EventArgs e)
    {
        CalculateTotalGold();
    }

    public void CalculateTotalGold()
    {
        // Sums price times count over all rows. Rows of 3 at 50 and 1 at 20 give 170, and a
        // shipment cost of 30 makes the total 200. A player holding 150 gold then sees the total
        // in red with the ship button disabled.
        int itemsCost = Entries.Values.Select(x => x.GetComponent<ReturnManifestItemUI>().GetMarketOrder()).Select(x => x.OfferedPrice * x.Count).Sum();
        itemsCostText.SetText($"<sprite=0>{itemsCost}");
        int shippingCost = MonoSingleton<FactionManager>.Instance.GetFactionDefinition(Faction).ShipmentCost;
        shipCostText.SetText($"<sprite=0>{shippingCost}");
        
        // This return value is only displayed and does not enter the total.
        var returnManifestValue = MonoSingleton<EconomyService>.Instance.CalculateDynamicPriceForItems(shipmentsUIManager.ListItems.Where(x => x.Item2 != null).Select(tuple => tuple.Item2).ToList(), Faction);
        itemReturnValue.SetText($"<sprite=0>{returnManifestValue}");
        
        int total = itemsCost + shippingCost;
        buttonTotal.SetText($"<sprite=0>{total}");
        bool notEnoughGold = GoldHelper.GetGold() < total;
        buttonTotal.color = notEnoughGold ? Color.red : normalColor;
        shipButton.interactable = !notEnoughGold;
    }

    private void OnItemRemovedFromList(object sender, (ResourceRequirement, GameObject) e)
    {
        var returnUI = e.Item2.GetComponent<ReturnManifestItemUI>();
        returnUI.OrderChanged -= OnOrderChanged;
        CalculateTotalGold();
    }

    public void Clear()
    {
        if (ListItems != null)
        {
            // Empties the list by removing the first entry until none remain. A null list is left
            // alone.
            while (ListItems.Count > 0)
            {
                ListItems.RemoveAt(0);
            }
        }
    }


    private void OnDestroy()
    {
        ItemAdded -= OnItemAddedToList;
        ItemRemoved -= OnItemRemovedFromList;
    }


    private void OnEnable()
    {
        // Refreshes the totals whenever the window is re-enabled, but not before Start has set up
        // the list.
        if (_initialized)
        {
            CalculateTotalGold();
        }
    }

    public List<MarketOrder> GetReturnManifestitems()
    {
        // Each call builds new MarketOrder objects from the rows' current quantity and asking
        // price.
        return Entries.Values.Select(x => x.GetComponent<ReturnManifestItemUI>().GetMarketOrder()).ToList();
    }
}
