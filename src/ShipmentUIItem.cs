/*
 * Shows one resource in a shipment, priced at the economy's dynamic price for the chosen quantity.
 * Quantity changes are written back into the ResourceRequirement passed to Init, so any holder of
 * that object sees the new count.
 */
using System;
using System.Linq;
using RensaTro;
using RensaTro.Items;
using RensaTro.UI;
using Economy;
using RensaTro.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShipmentUIItem : MonoBehaviour
{
    public Image itemIcon;
    public TMP_Text itemName;
    public TMP_Text totalPrice;
    public QuantitySelector quantity;
    public PriceExpectationUI priceExpectation;
    public Button removeButton;
    
    private ResourceRequirement requirement;
    private Faction? faction;

    private void Start()
    {
        MonoSingleton<DayNightManager>.Instance.DayChanged += OnDayChanged;
    }

    private void OnDayChanged(object sender, EventArgs e)
    {
        UpdatePrice(requirement.Count);
        priceExpectation.Init(requirement.InnerResource, faction);
    }

    public void Init(ResourceRequirement requirement, Faction? faction)
    {
        this.requirement = requirement;
        this.faction = faction;
        var keys = requirement.InnerResource.GetResourceKeys().First();
        GetComponentInChildren<ResourceTooltipTrigger>().Resource = requirement.InnerResource;
        itemIcon.sprite = keys.Sprite;
        itemName.SetText(keys.Localised);
        priceExpectation.Init(requirement.InnerResource, faction);
        // Max is set to the starting count, capping the selector there.
        quantity.Max = requirement.Count;
        quantity.SetQuantity(requirement.Count);
        quantity.QuantityChanged += OnQuantityChanged;

        UpdatePrice(requirement.Count);
    }

    private void OnQuantityChanged(object sender, int e)
    {
        UpdatePrice(e);
        requirement.UpdateCount(e);
    }

    private void UpdatePrice(int quantity)
    {
        // The total is the dynamic price for the whole quantity. It is computed with a null
        // faction rather than the faction stored in Init.
        totalPrice.SetText($"{MonoSingleton<EconomyService>.Instance.CalculateDynamicPriceForItem(requirement.InnerResource, null, quantity)}<sprite=0>");
    }


    private void OnDestroy()
    {
        removeButton.onClick.RemoveAllListeners();
        MonoSingleton<DayNightManager>.Instance.DayChanged -= OnDayChanged;
    }
}
