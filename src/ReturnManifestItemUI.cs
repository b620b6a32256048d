/*
 * Shows one resource row of the return manifest, with an editable quantity (up to 999) and asking
 * price (up to 9999), and turns them into a MarketOrder on request. A change to either selector
 * refreshes the row total and raises OrderChanged for the owning list. A day change refreshes the
 * price expectation and stock level. MarketOrder extends ResourceRequirement with an offered price
 * and a day price.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using RensaTro;
using RensaTro.Enums;
using RensaTro.Items;
using Economy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReturnManifestItemUI : MonoBehaviour
{
    public Image itemIcon;
    public TMP_Text itemName;
    public TMP_Text totalPrice;
    public QuantitySelector quantity;
    public QuantitySelector askingPrice;
    public PriceExpectationUI priceExpectation;
    public StockLevelUI stockLevel;
    public Button removeButton;
    
    private ResourceBase resource;
    private Faction faction;
    
    public EventHandler OrderChanged;

    public void Init(ResourceRequirement requirement, Faction faction)
    {
        
        resource = requirement.InnerResource;
        this.faction = faction;
        var keys = requirement.InnerResource.GetResourceKeys().First();
        itemIcon.sprite = keys.Sprite;
        itemName.SetText(keys.Localised);
        
        priceExpectation.Init(requirement.InnerResource, faction);
        stockLevel.Init(requirement.InnerResource, faction);
        quantity.Max = 999;
        askingPrice.Max = 9999;
        // Starting values are set before the handlers are attached, so they don't raise
        // OrderChanged, and UpdatePrice is called directly instead. The asking price starts at the
        // economy's dynamic price for this resource and faction.
        quantity.SetQuantity(1);
        quantity.QuantityChanged += OnQuantityOrPriceChanged;
        askingPrice.SetQuantity(MonoSingleton<EconomyService>.Instance.CalculateDynamicPriceForItem(resource, faction));
        askingPrice.QuantityChanged += OnQuantityOrPriceChanged;
        

        UpdatePrice();
    }

    public void AddQuantity(int value)
    {
        quantity.SetQuantity(quantity.CurrentQuantity + value);
    }

    private void OnQuantityOrPriceChanged(object sender, int e)
    {
        UpdatePrice();
        OrderChanged?.Invoke(this, EventArgs.Empty);
    }

    private void UpdatePrice()
    {
        // The row total is quantity times asking price, so 4 at 25 shows 100.
        totalPrice.SetText($"{quantity.CurrentQuantity * askingPrice.CurrentQuantity}<sprite=0>");
    }

    public MarketOrder GetMarketOrder()
    {
        // Uses the three-argument constructor, so DayPrice stays 0.
        return new MarketOrder(resource, quantity.CurrentQuantity, askingPrice.CurrentQuantity);
    }

    private void Start()
    {
        MonoSingleton<DayNightManager>.Instance.DayChanged += OnDayChanged;
    }

    private void OnDayChanged(object sender, EventArgs e)
    {
        UpdatePrice();
        priceExpectation.Init(resource, faction);
        stockLevel.Init(resource, faction);
    }
    
    
    private void OnDestroy()
    {
        removeButton.onClick.RemoveAllListeners();
        MonoSingleton<DayNightManager>.Instance.DayChanged -= OnDayChanged;
    }
    
}

public class MarketOrder : ResourceRequirement
{
    /// <summary>
    /// DataMember marks both prices as serialized data members.
    /// </summary>
    [DataMember] public int OfferedPrice { get; set; }
    [DataMember] public int DayPrice { get; set; }
    
    public MarketOrder(ResourceBase resource, int count, int offeredPrice) : base(resource, count)
    {
        OfferedPrice = offeredPrice;
    }
    
    public MarketOrder(ResourceBase resource, int count, int offeredPrice, int dayPrice) : this(resource, count, offeredPrice)
    {
        DayPrice = dayPrice;
    }

    private MarketOrder() : base() { }
    
    
}
