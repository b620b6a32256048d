/*
 * Lets the player build a buy order or edit one as a list of rows, each row a
 * SelectableBuyOrderItem made from one prefab. One of the two Init overloads must run first. One
 * fills the fields and rows from an existing order; the other records the marketplace id for a new
 * order and adds one default row. Rows are added with the add button and removed with each row's
 * delete button, and the add control is hidden at the row limit. Saving turns the rows into
 * resource requirements, then updates or creates the order, hands it to BuyOrderManager and closes
 * the window.
 */
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditBuyOrderWindow : MonoBehaviour
{
    /// <summary>
    /// Row limit. The add control is shown only while the row count is below it, so with 8 the
    /// eighth row hides it and deleting one shows it again.
    /// </summary>
    [SerializeField] private int maxResources = 8;

    [SerializeField] private TMP_InputField orderNameTextField;
    [SerializeField] private TMP_InputField maxQuantityTextField;
    [SerializeField] private TMP_InputField everyTicksTextField;
    [SerializeField] private Toggle activeToggle;

    [SerializeField] private Button saveButton;
    [SerializeField] private Button addButton;
    [SerializeField] private GameObject orderPrefab;
    [SerializeField] private Transform addGameObject;
    [SerializeField] private Transform parent;

    /// <summary>
    /// Live rows in display order. OnSave reads the requirements from these, and each row's delete
    /// handler removes that row from the list.
    /// </summary>
    private List<SelectableBuyOrderItem> buyOrderItems = new();
    /// <summary>
    /// Per-material copies of the purchasable items, given to every new row as its dropdown
    /// options.
    /// </summary>
    private List<StoreDefinition> _storeItems;
    /// <summary>
    /// Set only by the new-order Init and read only when no order is being edited.
    /// </summary>
    private Guid _marketPlaceId;
    /// <summary>
    /// Non-null when editing an existing order; OnSave then changes this object in place instead of
    /// creating a new one.
    /// </summary>
    private BuyOrder editingBuyOrder;

    private void Start()
    {
        saveButton.onClick.AddListener(OnSave);
        addButton.onClick.AddListener(OnAdd);
    }

    private void OnAdd()
    {
        AddEmpty();
    }

    private void OnSave()
    {
        // An order with no rows is refused with a toast, and the window stays open.
        if (!buyOrderItems.Any())
        {
            ToastManager.Instance.ShowToast(ToastType.DANGER, "toast_error_notenoughbuyorderitems".Translate(), 10f);
            return;
        }

        // A blank name is filled in from the rows, e.g. rows "2x Wood" and "3x Stone" give "2x
        // Wood + 3x Stone".
        if (string.IsNullOrEmpty(orderNameTextField.text))
        {
            var potentialOrderName = string.Join(" + ", buyOrderItems.Select(x => x.ToString()));
            orderNameTextField.SetTextWithoutNotify(potentialOrderName);
        }

        var resourceRequirements = buyOrderItems.Select(x => x.GetResourceRequirement()).ToList();
        BuyOrder buyOrder;
        if (editingBuyOrder != null)
        {
            buyOrder = editingBuyOrder;
            // Both count fields go through int.Parse, so they must hold whole numbers when saving.
            var maxQuantity = int.Parse(maxQuantityTextField.text);
            var ticksRequired = int.Parse(everyTicksTextField.text);
            buyOrder.Name = orderNameTextField.text;
            buyOrder.Active = activeToggle.isOn;
            buyOrder.MaxQuantity = maxQuantity;
            buyOrder.TicksRequired = ticksRequired;
            buyOrder.OrderItems = resourceRequirements;
        }
        else
        {
            buyOrder = new BuyOrder(_marketPlaceId, orderNameTextField.text, activeToggle.isOn, int.Parse(maxQuantityTextField.text), int.Parse(everyTicksTextField.text), resourceRequirements);
        }

        // An edited order is also passed to AddBuyOrder, after it has been changed in place.
        MonoSingleton<BuyOrderManager>.Instance.AddBuyOrder(buyOrder);
        MonoSingleton<WindowManager>.Instance.WindowDestroyed(gameObject);
    }

    /// <summary>
    /// Creates one preset row per order item; this path leaves _marketPlaceId unset.
    /// </summary>
    public void Init(BuyOrder order, List<StoreDefinition> storeItems)
    {
        _storeItems = storeItems.Select(s => s.DuplicateForMaterial()).ToList();
        editingBuyOrder = order;
        orderNameTextField.text = order.Name;
        activeToggle.SetIsOnWithoutNotify(order.Active);
        maxQuantityTextField.text = order.MaxQuantity.ToString();
        everyTicksTextField.text = order.TicksRequired.ToString();
        foreach (var item in order.OrderItems)
        {
            Add(item);
        }
    }

    public void Init(List<StoreDefinition> storeItems, Guid marketPlaceId)
    {
        _storeItems = storeItems.Select(s => s.DuplicateForMaterial()).ToList();
        _marketPlaceId = marketPlaceId;

        // A new order starts with one row, which selects the first store item.
        AddEmpty();
    }

    private void AddEmpty()
    {
        var buyOrderItem = Instantiate(orderPrefab, parent);
        var selectableBuyOrderItem = buyOrderItem.GetComponent<SelectableBuyOrderItem>();
        selectableBuyOrderItem.Init(_storeItems);
        selectableBuyOrderItem.deleteButton.onClick.AddListener(() => DeleteBuyOrder(selectableBuyOrderItem));
        buyOrderItems.Add(selectableBuyOrderItem);
        // The count is checked after adding, so adding the eighth row hides the control.
        addGameObject.gameObject.SetActive(buyOrderItems.Count < maxResources);

        // Moves the add control to the end of its parent, after the row just created.
        addGameObject.transform.SetAsLastSibling();
    }

    private void DeleteBuyOrder(SelectableBuyOrderItem item)
    {
        buyOrderItems.Remove(item);
        Destroy(item.gameObject);
        addGameObject.gameObject.SetActive(buyOrderItems.Count < maxResources);
    }

    /// <summary>
    /// Same as AddEmpty, except the row starts with the item and count of an existing requirement.
    /// </summary>
    private void Add(ResourceRequirement requirement)
    {
        var buyOrderItem = Instantiate(orderPrefab, parent);
        var selectableBuyOrderItem = buyOrderItem.GetComponent<SelectableBuyOrderItem>();
        selectableBuyOrderItem.Init(requirement, _storeItems);
        selectableBuyOrderItem.deleteButton.onClick.AddListener(() => DeleteBuyOrder(selectableBuyOrderItem));
        buyOrderItems.Add(selectableBuyOrderItem);

        addGameObject.gameObject.SetActive(buyOrderItems.Count < maxResources);
        addGameObject.transform.SetAsLastSibling();
    }
}
