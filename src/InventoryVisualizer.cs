/*
 * Keeps a set of slot UI objects in step with a ResourceManager's stacks, one slot per stack
 * index. Initialize binds the inventory and builds the slots. After that, UpdateItems runs on
 * every global tick and on the inventory's Cleared event. In plain mode it grows or shrinks the
 * slot list to match the stack count; with showEmpty it keeps MaxStacks slots and blanks the
 * unused ones. Clicks from clickable slots are re-raised through InventoryItemSlotClicked, and
 * OnDestroy destroys the slots and drops both subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.UI.Tooltip;
using MyBox;
using UnityEngine;
using UnityEngine.UI;

public class InventoryVisualizer : MonoBehaviour
{
    public ResourceManager inventory;
    public GameObject inventorySpawnParent;
    public GameObject inventorySpawnPrefab;

    public bool showEmpty = false;
    public bool simpleView = false;
    [ConditionalField("simpleView", true)]
    public bool shouldSellIfCleared = false;
    public bool isClickable = false;

    /// <summary>
    /// Null until the first Initialize; slot i always shows stack i of GetAsStackList.
    /// </summary>
    private List<InventoryItemUI> _itemSlots;
    /// <summary>
    /// Only updated in showEmpty mode, where it detects a shrinking stack count.
    /// </summary>
    private int _lastStackCount;

    public event System.EventHandler<InventoryItemUIClickedEventArgs> InventoryItemSlotClicked;


    void Awake()
    {
        // The tick is subscribed before any inventory is bound, so UpdateItems must tolerate a
        // null inventory.
        MonoSingleton<EventManager>.Instance.Tick += OnTick;
    }

    private void OnTick(object sender, System.EventArgs args)
    {
        UpdateItems();
    }

    void OnDestroy()
    {
        DeleteAllInventoryItemSlots();

        if (inventory != null)
        {
            inventory.Cleared -= OnCleared;
        }

        MonoSingleton<EventManager>.Instance.Tick -= OnTick;
    }

    private void OnCleared(object sender, System.EventArgs e)
    {
        UpdateItems();
    }

    public void Initialize(ResourceManager newInventory)
    {
        // The Cleared handler is attached only when no inventory was bound before, so repeated
        // Initialize calls do not stack handlers.
        if (inventory == null)
        {
            newInventory.Cleared += OnCleared;
        }

        inventory = newInventory;
        // Old slots are destroyed before the list is replaced, so no orphan slot objects stay
        // under the spawn parent.
        DeleteAllInventoryItemSlots();

        _itemSlots = new List<InventoryItemUI>();
        for (int i = 0; i < newInventory.GetStackCount(); i++)
        {
            MakeInventoryItemSlot();
        }

        if (showEmpty)
        {
            // For example, with MaxStacks 10 and 3 stacks, 7 empty slots are added, for 10 in all.
            int extraStacksToSpawn = newInventory.MaxStacks - _itemSlots.Count;

            for (int i = 0; i < extraStacksToSpawn; i++)
            {
                MakeInventoryItemSlot();
            }
        }

        UpdateItems();
        // Inside a scroll rect, the spawn parent's height delta is zeroed and its width kept.
        if (inventorySpawnParent.GetComponentInParent<ScrollRect>() != null) // Hack to make this work in a scroll rect
        {
            var o = inventorySpawnParent.GetComponent<RectTransform>().sizeDelta;
            Vector2 _scrollListSizeDelta = new Vector2(o.x, 0);
            inventorySpawnParent.GetComponent<RectTransform>().sizeDelta = _scrollListSizeDelta;
        }
    }

    public void UpdateItems()
    {
        if (inventory == null)
        {
            return;
        }

        var allResources = inventory.GetAsStackList();

        // With showEmpty the slot count stays fixed, so only the stack count is tracked; otherwise
        // the slot list is resized to the stack count.
        if (showEmpty)
        {
            HandleIfStackCountChanged(allResources.Count);
        }

        if (!showEmpty)
        {
            HandleIfInventorySlotsChanged(allResources.Count);
        }

        for (int i = 0; i < allResources.Count; i++)
        {
            // This indexing needs at least as many slots as stacks, which the resize above or the
            // MaxStacks prefill provides.
            _itemSlots[i].UpdateItem(allResources[i]);
        }

        if (showEmpty)
        {
            for (int i = allResources.Count; i < inventory.MaxStacks; i++)
            {
                // Null blanks each trailing slot past the last real stack.
                _itemSlots[i].UpdateItem(null);
            }
        }
    }

    void HandleIfStackCountChanged(int stackCount)
    {
        // For example, a drop from 5 stacks to 4 hides every tooltip, since one may belong to a
        // slot that no longer shows an item.
        if (stackCount < _lastStackCount)
        {
            TooltipManager.HideAll();
        }

        _lastStackCount = stackCount;
    }

    // Used for toggling off hotbar selections
    public void ToggleItemSelected(System.Guid itemSlotGuid, bool selected)
    {
        // The first slot with a matching GUID is used; an unknown GUID does nothing.
        var itemSlot = _itemSlots.FirstOrDefault((slot) => slot.itemSlotGuid == itemSlotGuid);
        if (itemSlot != null)
        {
            itemSlot.SetSelected(selected);
        }
    }

    InventoryItemUI MakeInventoryItemSlot()
    {
        var slotObj = Instantiate(inventorySpawnPrefab, inventorySpawnParent.transform);
        var itemSlot = slotObj.GetComponent<InventoryItemUI>();

        if (isClickable)
        {
            itemSlot.InitializeWithOnClick(inventory, inventory.MaxPerStack, HandleOnInventorySlotClicked, simpleView, shouldSellIfCleared);
        }
        else
        {
            itemSlot.Initialize(inventory, inventory.MaxPerStack, simpleView, shouldSellIfCleared);
        }

        _itemSlots.Add(itemSlot);
        return itemSlot;
    }

    void DeleteInventoryItemSlot()
    {
        if (_itemSlots.Count == 0)
        {
            return;
        }

        // The front slot is removed, but UpdateItems reassigns every remaining slot by index
        // straight afterwards, so the displayed content stays correct.
        Destroy(_itemSlots[0].gameObject);
        _itemSlots.RemoveAt(0);
    }

    void DeleteAllInventoryItemSlots()
    {
        if (_itemSlots == null)
        {
            return;
        }

        foreach(var slot in _itemSlots)
        {
            Destroy(slot.gameObject);
        }

        _itemSlots.Clear();
    }

    void HandleIfInventorySlotsChanged(int itemCount)
    {
        // For example, 2 slots and 5 stacks give -3, and the loop runs for i = 0, -1, -2 to make 3
        // slots; 6 slots and 4 stacks give 2 deletions.
        int slotCountChange = _itemSlots.Count - itemCount;

        if (slotCountChange < 0)
        {
            for (int i = 0; i > slotCountChange; i--)
            {
                MakeInventoryItemSlot();
            }
            return;
        }

        if (slotCountChange == 0)
        {
            return;
        }

        for (int i = 0; i < slotCountChange; i++)
        {
            DeleteInventoryItemSlot();
        }
    }

    private void HandleOnInventorySlotClicked(InventoryItemUIClickedEventArgs args)
    {
        InventoryItemSlotClicked?.Invoke(this, args);
    }

    public bool HasItemSlots()
    {
        return _itemSlots != null && _itemSlots.Count > 0;
    }

    public void OrientItemSlotsToPlayer()
    {
        // Needs Initialize to have run first, since _itemSlots is null until then.
        _itemSlots.ForEach(itemSlot =>
        {
            itemSlot.OrientItemSlotToPlayer();
        });
    }
}
