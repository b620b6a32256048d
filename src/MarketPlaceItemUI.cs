/*
 * Shows one buyable item in the marketplace: icon, localised name, unit price, and the total for
 * the chosen quantity, shown in red when gold falls short. Initialize must run after Awake has
 * cached the economy service. It subscribes to quantity changes and global inventory changes, and
 * OnDestroy removes both subscriptions. Buying passes the item and quantity to the owning
 * MarketPlaceWindow, which makes the purchase, and then resets the quantity. The window calls
 * UpdatePrice on ticks so the prices follow the economy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using RensaTro;
using RensaTro.Items;
using Events;

public class MarketPlaceItemUI : MonoBehaviour
{
    [SerializeField] private Image _icon;
    [SerializeField] private TMP_Text _itemNameText;
    [SerializeField] private TMP_Text _itemPriceText;
    [SerializeField] private TMP_Text _totalPriceText;

    [SerializeField] private Button _buyButton;
    [SerializeField] private ResourceDefinition _itemDefinition;
    [SerializeField] private MarketPlaceWindow _marketWindow;
    [SerializeField] private QuantitySelector _quantitySelector;
    /// <summary>
    /// Amounts bought when the quantity is 1 and the Repeat or MultiSelect action is held.
    /// </summary>
    private int shiftQuantity = 5;
    private int controlQuantity = 10;

    private Economy.EconomyService economyService;
    private int Quantity => _quantitySelector.CurrentQuantity;

    private void Awake()
    {
        economyService = MonoSingleton<Economy.EconomyService>.Instance;
    }

    public void Initialize(StoreDefinition definition, MarketPlaceWindow market)
    {
        MonoSingleton<EventManager>.Instance.GlobalInventoryChanged += GlobalInventoryChanged;
        _itemDefinition = definition.Resource;
        _marketWindow = market;
        var resource = definition.Resource.InternalResource;
        // The material id selects the resource key whose sprite and localised name this row shows.
        var resourceKey = resource.GetResourceKey(definition.MaterialItemTypeId);
        _icon.sprite = resourceKey.Sprite;
        _buyButton.onClick.AddListener(BuyItem);
        _itemPriceText.SetText($"<sprite=0>{economyService.CalculateBuyPriceForItem(resource, 1)}");
        var totalPriceForResource = economyService.CalculateBuyPriceForItem(_itemDefinition.InternalResource, Quantity);
        _totalPriceText.SetText($"<sprite=0>{totalPriceForResource}");
        // The total is red when current gold is below it, e.g. 40 gold against a total of 50, and
        // white otherwise.
        _totalPriceText.color = GoldHelper.GetGold() < totalPriceForResource ? Color.red : Color.white;
        _itemNameText.SetText(resourceKey.Localised);
        _quantitySelector.QuantityChanged += QuantityChanged;
    }

    private void QuantityChanged(object sender, int e)
    {
        var totalPriceForResource = economyService.CalculateBuyPriceForItem(_itemDefinition.InternalResource, e);
        _totalPriceText.SetText($"<sprite=0>{totalPriceForResource}");
        _totalPriceText.color = GoldHelper.GetGold() < totalPriceForResource ? Color.red : Color.white;
    }

    private void GlobalInventoryChanged(object sender, GlobalInventoryEventArgs e)
    {
        // Only the colour is refreshed here, because gold can change while the price and quantity
        // stay the same.
        var totalPriceForResource = economyService.CalculateBuyPriceForItem(_itemDefinition.InternalResource, Quantity);
        _totalPriceText.color = GoldHelper.GetGold() < totalPriceForResource ? Color.red : Color.white;
    }

    private void BuyItem()
    {
        // A negative quantity buys nothing and skips the reset. Any other value, zero included, is
        // passed to the window.
        switch (Quantity)
        {
            case < 0:
                return;
            // With a quantity of 1, holding Repeat buys 5 and holding MultiSelect buys 10. Repeat
            // is checked first.
            case 1:
                if (MonoSingleton<ControlsManager>.Instance.Get(InputAction.Repeat, InputActionType.Button))
                {
                    _marketWindow.UpdateInventory(_itemDefinition, shiftQuantity);
                }
                else if (MonoSingleton<ControlsManager>.Instance.Get(InputAction.MultiSelect, InputActionType.Button))
                {
                    _marketWindow.UpdateInventory(_itemDefinition, controlQuantity);
                }
                else
                {
                    _marketWindow.UpdateInventory(_itemDefinition, Quantity);
                }
                break;
            default: 
                _marketWindow.UpdateInventory(_itemDefinition, Quantity);
                break;
        }

        _quantitySelector.ResetQuantity();
    }

    internal void UpdatePrice()
    {
        // The window calls this on each tick while the buy tab is open, so both prices keep up
        // with the economy service.
        _itemPriceText.SetText($"<sprite=0>{economyService.CalculateBuyPriceForItem(_itemDefinition.InternalResource, 1)}");
        var totalPriceForResource = economyService.CalculateBuyPriceForItem(_itemDefinition.InternalResource, Quantity);
        _totalPriceText.SetText($"<sprite=0>{totalPriceForResource}");
        _totalPriceText.color = GoldHelper.GetGold() < totalPriceForResource ? Color.red : Color.white;
    }

    private void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.GlobalInventoryChanged -= GlobalInventoryChanged;
        _quantitySelector.QuantityChanged -= QuantityChanged;
    }
}
