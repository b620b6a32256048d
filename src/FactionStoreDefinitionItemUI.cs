/*
 * Fills a faction store tile with a resource's icon, its name and its price for one unit, plus
 * stock and price-expectation indicators. Init sets the resource and faction. A DayChanged
 * subscription then re-runs the price, stock and expectation each in-game day until the tile is
 * destroyed.
 */
using System;
using RensaTro.Enums;
using RensaTro.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Responsible for the Faction Store Page's Item Tiles showcasing the stock/price expectation of the item.
/// </summary>
public class FactionStoreDefinitionItemUI : MonoBehaviour
{
    [SerializeField] private Image itemIcon;
    [SerializeField] private TMP_Text itemName;
    [SerializeField] private TMP_Text price;
    [SerializeField] public Button addToReturnManifest;
    [SerializeField] private StockLevelUI stockLevelUI;
    [SerializeField] private PriceExpectationUI priceExpectationUI;

    public ResourceBase Resource { get; private set; }

    public Faction Faction { get; private set; }

    private void Start()
    {
        MonoSingleton<DayNightManager>.Instance.DayChanged += OnDayChanged;
    }

    /// <summary>
    /// Relies on Init having set Resource and Faction before any day change arrives.
    /// </summary>
    private void OnDayChanged(object sender, EventArgs e)
    {
        UpdatePrice();
        priceExpectationUI.Init(Resource, Faction);
        stockLevelUI.Init(Resource, Faction);
    }

    public void Init(FactionStoreDefinition storeDefinition, Faction faction)
    {
        // Keeps the inner resource returned for the definition's material id. The price, stock and
        // expectation lookups all use this one object.
        Resource = storeDefinition.Resource.DuplicateForMaterialIgnoreRecipe(storeDefinition.MaterialItemTypeId).InternalResource;
        Faction = faction;

        var resourceKey = Resource.GetResourceKey(storeDefinition.MaterialItemTypeId);
        itemIcon.sprite = resourceKey.Sprite;
        itemName.SetText(resourceKey.Localised);

        UpdatePrice();

        stockLevelUI.Init(Resource, faction);
        priceExpectationUI.Init(Resource, faction);
    }

    private void UpdatePrice(int quantity = 1)
    {
        // The price is for one unit by default. The trailing <sprite=0> tag makes TextMeshPro draw
        // the first sprite of its sprite asset after the number.
        price.SetText($"{MonoSingleton<Economy.EconomyService>.Instance.CalculateDynamicPriceForItem(Resource, Faction, quantity, true)}<sprite=0>");
    }

    private void OnDestroy()
    {
        addToReturnManifest.onClick.RemoveAllListeners();
        MonoSingleton<DayNightManager>.Instance.DayChanged -= OnDayChanged;
    }
}
