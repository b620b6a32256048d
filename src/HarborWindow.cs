/*
 * Window for a working harbor that lets the player pick stored items, add market purchases and
 * send a shipment to a faction. Clicking a storage slot adds it to or removes it from the shipment
 * manifest. Removing an item from the manifest deselects its storage slot, so both views stay in
 * step by slot guid. StartShipment charges gold for the purchases plus the faction's shipment
 * cost, takes the chosen items from the input buffer and starts the shipment.
 * UpdateShippingVisuals then switches between the manifest, the boat-gone panel and the
 * returned-shipment summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = System.Object;

public class HarborWindow : BaseBuildingWindow
{
    private Harbor Harbor { get; set; }
    
    [Header("===== SHIPMENTS =====")]
    [Header("Harbor Storage")]
    [SerializeField] private InventoryVisualizer harborStorageVisualizer;
    [SerializeField] private ScrollRect harborStorageScrollView;
    [SerializeField] private ShipmentUIManager shipmentUIManager;

    
    [Header("States to show")]
    [SerializeField] private GameObject manifest;
    [SerializeField] private GameObject boatGone;
    [SerializeField] private GameObject shipmentReturned;

    [Header("Step 2")]
    [SerializeField] private Button shipMentsButton;
    
    [SerializeField] private ReturnManifestItemManager returnManifest;
    
    [SerializeField] private FactionStoreUIManager factionStore;
    
    [SerializeField] private Button shipButton;
    
    [FormerlySerializedAs("AddItemsForDebug")]
    [Header("Debug")]
    [SerializeField] private Button addItemsForDebugButton;

    public void Initialize(Harbor initHarbour)
    {
        Initialize();

        Harbor = initHarbour;

        harborStorageVisualizer.Initialize(Harbor.GetOutputBuffer());
        harborStorageVisualizer.InventoryItemSlotClicked += OnInventoryItemSlotClicked;

        shipmentUIManager.ItemRemoved += ShipmentUIManagerOnItemRemoved;

        shipButton.onClick.AddListener(StartShipment);

        UpdateShippingVisuals();
        
        if (!MonoSingleton<BuildFeatureManager>.Instance.DebugAllowed)
        {
            addItemsForDebugButton.gameObject.SetActive(false);
        }
        else
        {
            addItemsForDebugButton.onClick.AddListener(AddDebugItems);  
        }

        dragWindow.SetHeader(initHarbour.Name);
    }

    /// <summary>
    /// A returned but unseen shipment takes priority: while it holds, the manifest and boat-gone
    /// panels are left as they were, and the summary calls back here once it is closed.
    /// </summary>
    public void UpdateShippingVisuals()
    {
        if (Harbor == null)
        {
            return;
        }

        if (Harbor.ShipmentReturnedButNotSeen())
        {
            shipmentReturned.SetActive(true);
            shipmentReturned.GetComponent<ShipmentReturnedOverview>().Init(Harbor, this);
        }
        else
        {
            bool isShipping = Harbor.IsShipping();
            manifest.SetActive(!isShipping);
            boatGone.SetActive(isShipping);
        }
    }

    public void OnDestroy()
    {
        harborStorageVisualizer.InventoryItemSlotClicked -= OnInventoryItemSlotClicked;
    }

    public void ClearManifests()
    {
        shipmentUIManager.Clear();
        returnManifest.Clear();
    }
    
    /// <summary>
    /// Slot clicks are ignored while a ship is out, so the manifest cannot change mid-shipment.
    /// </summary>
    private void OnInventoryItemSlotClicked(object sender, InventoryItemUIClickedEventArgs args)
    {
        if (Harbor.IsShipping())
        {
            return;
        }

        if (args.Selected)
        {
            shipmentUIManager.AddItem(args.ItemSlotGuid, new ResourceRequirement(args.ResourceBase, args.CurrentQuantity));
        }
        else
        {
            shipmentUIManager.RemoveItem(args.ItemSlotGuid, new ResourceRequirement(args.ResourceBase, args.CurrentQuantity));
        }
    }

    /// <summary>
    /// The tuple's first item is the slot guid passed to AddItem, which maps back to the storage
    /// slot to deselect.
    /// </summary>
    private void ShipmentUIManagerOnItemRemoved(object sender, (Tuple<Guid, ResourceRequirement> Tuple, GameObject Item) e)
    {
        harborStorageVisualizer.ToggleItemSelected(e.Tuple.Item1, false);
    }

    private void StartShipment()
    {
        List<ResourceRequirement> availableItems = shipmentUIManager.ListItems.Select(tuple => tuple.Item2).ToList();
        List<MarketOrder> boughtItems = returnManifest.GetReturnManifestitems();
   
        var faction = factionStore.Faction;
        // Sales is the total spent on purchases; for example, orders of 3 at 10 and 1 at 50 give
        // 80, and cost adds the faction's shipment cost on top.
        int sales = boughtItems.Sum(x => x.OfferedPrice * x.Count);
        int cost = sales + MonoSingleton<FactionManager>.Instance.GetFactionDefinition(faction).ShipmentCost;
        
        
        if (GoldHelper.HasEnoughGold(cost))
        {
            // An empty manifest passes without a buffer check, so a shipment can carry purchases
            // only.
            if (!availableItems.Any() || Harbor.GetInputBuffer().HasRequirements(availableItems, false, true))
            {
                GoldHelper.RemoveGold(cost);
                Harbor.GetInputBuffer().RemoveResources(availableItems, false, true);
                Harbor.StartShipment(availableItems, boughtItems, faction, sales);
                // Raises the shipments button's click as though the player had pressed it.
                shipMentsButton.onClick.Invoke();

                UpdateShippingVisuals();

                Debug.Log("Shipping");
                return;
            }
        }

        // Reached when gold is short or the buffer lacks the selected items; in both cases nothing
        // is charged or removed.
        ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("error_not_meeting_shipment_requirements"), 10);
    }

    private void AddDebugItems()
    {
        // Builds a broadsword with an iron grip component, then adds two of those and twenty iron
        // ingots to the input buffer.
        ResourceBase inner = new ResourceBase(new []{(long)MaterialItemType.Iron}.ToList(), (long)ItemType.Grip, (long)SpecificItemType.None);
        ResourceBase resourceB = new ResourceBase(new []{(long)MaterialItemType.None}.ToList(), (long)ItemType.None, (long)SpecificItemType.Broadsword, components: new List<ResourceBase>(){inner});
        Harbor.GetInputBuffer().AddResource(new ResourceRequirement(resourceB, 2));

        ResourceBase c = new ResourceBase(new[] { (long)MaterialItemType.Iron }.ToList(), (long)ItemType.Ingot, (long)SpecificItemType.None);
        Harbor.GetInputBuffer().AddResource(new ResourceRequirement(c, 20));
    }
}
