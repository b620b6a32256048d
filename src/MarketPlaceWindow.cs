/*
 * Runs the marketplace building window. It builds one MarketPlaceItemUI row per buyable item,
 * grouped into non-metal, metal and special sections, wires four tab buttons and shows the
 * building's output buffer. Rows call UpdateInventory to buy through the MarketPlace, and the
 * visualizer is rebuilt after a successful purchase. On each tick the rows refresh their prices,
 * but only while the buy tab is visible. The configured store list is exposed through
 * ItemsThatCanBeBought and GetStoreDefinitions.
 */
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MarketPlaceWindow : BaseBuildingWindow
{
    [SerializeField] private GameObject _buyParent;
    [SerializeField] private GameObject _buyPrefab;
    [SerializeField] private GameObject _nonMetals;
    [SerializeField] private GameObject _metals;
    [SerializeField] private GameObject _specialItems;
    [SerializeField] private GameObject _buyTab;
    [SerializeField] private GameObject _historyTab;
    [SerializeField] private GameObject _orderTab;
    [SerializeField] private GameObject _routesTab;

    /// <summary>
    /// The four tab panels, passed to every RegisterTab call so that each button is registered
    /// against the full set.
    /// </summary>
    private List<GameObject> allTabs;

    [SerializeField] private Button _buyButton;
    [SerializeField] private Button _historyButton;
    [SerializeField] private Button _orderButton;
    [SerializeField] private Button _routesButton;

    [SerializeField] private List<StoreDefinition> _itemsThatCanBeBought;

    public List<StoreDefinition> ItemsThatCanBeBought => _itemsThatCanBeBought;
    /// <summary>
    /// Rows created by Initialize; OnTick refreshes their prices.
    /// </summary>
    [SerializeField] private List<MarketPlaceItemUI> marketplaceItems;

    public InventoryVisualizer inventoryVisualizer;
    private MarketPlace _marketPlace;

    public void Initialize(MarketPlace market)
    {
        Initialize();
        _marketPlace = market;
        allTabs = new List<GameObject>() {
            _buyTab,
            _historyTab,
            _orderTab,
            _routesTab
        };
        // Rows are added as last children of _buyParent. Moving a section header to the front or
        // the end before its rows are created therefore decides where it sits relative to them.
        _nonMetals.transform.SetAsFirstSibling();
        foreach (var itemsThatCanBeBought in _itemsThatCanBeBought.Where(x => x.Category == StoreCategory.STORE_NON_METALS))
        {
            var owner = GameObject.Instantiate(_buyPrefab, _buyParent.transform).GetComponent<MarketPlaceItemUI>();
            marketplaceItems.Add(owner);
            // Each row gets its own per-material copy of the store definition.
            owner.Initialize(itemsThatCanBeBought.DuplicateForMaterial(), this);
        }

        _metals.transform.SetAsLastSibling();
        foreach (var itemsThatCanBeBought in _itemsThatCanBeBought.Where(x => x.Category == StoreCategory.STORE_METALS))
        {
            var owner = GameObject.Instantiate(_buyPrefab, _buyParent.transform).GetComponent<MarketPlaceItemUI>();
            marketplaceItems.Add(owner);
            owner.Initialize(itemsThatCanBeBought.DuplicateForMaterial(), this);
        }

        // The special section appears only when at least one item has that category; otherwise its
        // header object is destroyed.
        if (_itemsThatCanBeBought.Count(x => x.Category == StoreCategory.STORE_SPECIAL_ITEMS) > 0)
        {
            _specialItems.transform.SetAsLastSibling();
            foreach (var itemsThatCanBeBought in _itemsThatCanBeBought.Where(x => x.Category == StoreCategory.STORE_SPECIAL_ITEMS))
            {
                var owner = GameObject.Instantiate(_buyPrefab, _buyParent.transform).GetComponent<MarketPlaceItemUI>();
                marketplaceItems.Add(owner);
                owner.Initialize(itemsThatCanBeBought.DuplicateForMaterial(), this);
            }
        }
        else
        {
            Destroy(_specialItems);
        }

        // Initialize inventory visualiser
        inventoryVisualizer.Initialize(_marketPlace.GetOutputBuffer());

        // Initalize menu navigation
        _buyButton.RegisterTab(_buyTab, allTabs);
        _historyButton.RegisterTab(_historyTab, allTabs);
        _orderButton.RegisterTab(_orderTab, allTabs);
        _routesButton.RegisterTab(_routesTab, allTabs);

        // The tabs are already registered at this point. Only under a ScrollRect is the content
        // height reset to zero, keeping its width.
        if (_buyParent.GetComponentInParent<ScrollRect>() == null) { return; }
        var sizeDelta = _buyParent.GetComponent<RectTransform>().sizeDelta;
        var fixedSizeDelta = new Vector2(sizeDelta.x, 0);
        _buyParent.GetComponent<RectTransform>().sizeDelta = fixedSizeDelta;
    }

    public void UpdateInventory(ResourceDefinition changedItem,int boughtQuantity)
    {
        var succesfulPurchase = _marketPlace.Buy(changedItem, boughtQuantity);
        // A refused purchase leaves the visualizer unchanged.
        if (succesfulPurchase) {
            inventoryVisualizer.Initialize(_marketPlace.GetOutputBuffer());
        }
    }

    public override void OnTick()
    {
        base.OnTick();
        // The price refresh is skipped while another tab is shown.
        if (_buyTab.activeInHierarchy)
        {
            marketplaceItems.ForEach(x => x.UpdatePrice());
        }
    }

    public List<StoreDefinition> GetStoreDefinitions()
    {
        return _itemsThatCanBeBought;
    }
}
