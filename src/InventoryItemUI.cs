/*
 * Drives one inventory slot: its icon, quantity out of capacity, tooltip name and selection mark.
 * It also has a clear button that removes the slot's whole stack from a ResourceManager, selling
 * the stack first when shouldSell is set. A parent sets up the slot through one of the Initialize
 * methods and pushes contents through UpdateItem. It may also pass a click callback, which
 * receives a snapshot of the slot.
 */
using System;
using System.Linq;
using RensaTro;
using RensaTro.Items;
using RensaTro.UI.Tooltip;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InventoryItemUI : MonoBehaviour
{
    [SerializeField] private Image _icon;
    [SerializeField] private Image _frame;
    [SerializeField] private Image selectedIcon;
    /// <summary>
    /// The selection mark shows only when both ShowSelected and the slot's own selected state are
    /// true.
    /// </summary>
    [field: SerializeField] public bool ShowSelected { get; set; }
    [SerializeField] private TMP_Text _quantityText;
    [SerializeField] private Button _clearButton;
    [SerializeField] private Button _toggleClickedButton;
    public Guid itemSlotGuid;
    public int currentQuantity;
    public ResourceBase resourceBase;

    private int _maxSize;

    private bool _simpleView, _selected, _shouldSell;

    private ResourceManager _inventory;
    private void Awake()
    {
        _clearButton?.onClick.AddListener(() =>
        {
            if (resourceBase == null || resourceBase.IsEmpty())
            {
                return;
            }

            // The requirement covers the full current quantity, so clearing removes the whole
            // stack.
            var requirement = new ResourceRequirement(resourceBase, currentQuantity);
            if (_shouldSell)
            {
                // Uses the building id of the nearest parent BaseBuildingWindow, or Guid.Empty
                // when there is none.
                var building = gameObject.GetComponentInParent<BaseBuildingWindow>()?.building?._id;
                MonoSingleton<Economy.EconomyService>.Instance.SellItem(building ?? Guid.Empty, requirement);
            }
            // _inventory comes from SetupInventory, so an Initialize method must have run with a
            // non-null inventory before the clear button is used.
            _inventory.RemoveResource(requirement);
            _selected = false;
            selectedIcon.gameObject.SetActive(ShowSelected && _selected);

            _inventory.CallInventoryClearedEvent();
            TooltipManager.HideAll();
        });
    }

    

    internal void InitializeWithOnClick(ResourceManager inventory, int maxSize, Action<InventoryItemUIClickedEventArgs> onClick, bool simpleView = false, bool shouldSell = false)
    {
        // Clicks on an empty slot are ignored. Otherwise the selection toggles and the callback
        // gets the new state, so a first click reports Selected as true.
        _toggleClickedButton.onClick.AddListener(() =>
        {
            if (resourceBase == null || resourceBase.IsEmpty())
            {
                return;
            }

            _selected = !_selected;
            selectedIcon.gameObject.SetActive(ShowSelected && _selected);

            onClick.Invoke(new InventoryItemUIClickedEventArgs(itemSlotGuid, resourceBase, currentQuantity, _selected));
        });

        Initialize(inventory, maxSize, simpleView, shouldSell);
    }

    internal void Initialize(ResourceManager inventory, int maxSize, bool simpleView = false, bool shouldSell = false)
    {
        SetupInventory(inventory);
        // A new slot id is made on every Initialize, so ids from earlier click events no longer
        // match this slot.
        itemSlotGuid = Guid.NewGuid();
        _maxSize = maxSize;
        _simpleView = simpleView;
        _shouldSell = shouldSell;
        // The clear button is shown only in the full view, and only when the slot holds something.
        _clearButton?.gameObject.SetActive(!_simpleView && currentQuantity != 0);
        UpdateVisuals();
    }

    internal void UpdateItem(ResourceRequirement item = null)
    {
        if (item != null)
        {
            resourceBase = item.InnerResource;
            currentQuantity = item.Count;
        }
        else
        {
            // A null item empties the slot, and UpdateVisuals then hides the icon and drops the
            // selection.
            resourceBase = null;
            currentQuantity = 0;
        }

        _clearButton?.gameObject.SetActive(!_simpleView && currentQuantity != 0);
        UpdateVisuals();
    }

    internal void InitializeWithoutQuantity(ResourceManager inventory, ResourceRequirement item)
    {
        _simpleView = true;
        SetupInventory(inventory);
        if (item != null)
        {
            resourceBase = item.InnerResource;
            currentQuantity = item.Count;
        }
        else
        {
            resourceBase = null;
        }

        _clearButton.gameObject.SetActive(false);
        // In this view the quantity text's whole parent is hidden, not just the text.
        _quantityText.gameObject.transform.parent.gameObject.SetActive(false);
        UpdateVisuals();
    }

    public void SetSelected(bool selected)
    {
        _selected = selected;
        UpdateVisuals();
    }

    internal void SetupInventory(ResourceManager inventory)
    {
        if (inventory != null)
        {
            _inventory = inventory;
        }
    }

    internal void UpdateVisuals(bool loadIcon = true)
    {
        if (resourceBase != null && resourceBase.IsEmpty() == false)
        {
            // Only the first resource key is used for the icon and the tooltip.
            var resourceKey = resourceBase.GetResourceKeys().First();
            // With loadIcon false, the icon's sprite and visibility are left as they are, but the
            // tooltip is still refreshed.
            if (loadIcon)
            {
                _icon.sprite = resourceKey.Sprite;
                _icon.gameObject.SetActive(true);
            }
            GetComponent<TextTooltipTrigger>().content = resourceKey.Localised;
        }
        else
        {
            _icon.gameObject.SetActive(false);
            _selected = false;
        }

        selectedIcon.gameObject.SetActive(ShowSelected && _selected);
        // Shows, for example, "3/10" for 3 items in a slot of size 10.
        _quantityText.SetText($"{currentQuantity}/{_maxSize}");
    }

    private void OnDestroy()
    {
        _clearButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Turns each visible part to face the same way as the main camera, and leaves hidden parts
    /// alone.
    /// </summary>
    public void OrientItemSlotToPlayer()
    {
        if (_icon.gameObject.activeSelf)
            _icon.gameObject.transform.rotation =
                    Quaternion.LookRotation(Camera.main.transform.forward);
        if (_frame.gameObject.activeSelf)
            _frame.gameObject.transform.rotation =
                    Quaternion.LookRotation(Camera.main.transform.forward);
        if (selectedIcon.gameObject.activeSelf)
            selectedIcon.gameObject.transform.rotation =
                    Quaternion.LookRotation(Camera.main.transform.forward);
    }
}

/// <summary>
/// Read-only snapshot of a slot at click time. Selected holds the state after the toggle.
/// </summary>
public class InventoryItemUIClickedEventArgs
{
    public Guid ItemSlotGuid { get; }

    public ResourceBase ResourceBase { get; }

    public int CurrentQuantity { get; }

    public bool Selected { get; }

    public InventoryItemUIClickedEventArgs(Guid itemSlotGuid, ResourceBase resourceBase, int currentQuantity, bool selected)
    {
        ItemSlotGuid = itemSlotGuid;
        ResourceBase = resourceBase;
        CurrentQuantity = currentQuantity;
        Selected = selected;
    }
}
