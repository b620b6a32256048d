/*
 * Lists the buy orders of the current marketplace and rebuilds the list each time BuyOrderManager
 * raises BuyOrdersChanged. It also opens EditBuyOrderWindow to create or edit orders. Start builds
 * the first list, hooks up the add button and subscribes to the event; OnDestroy unsubscribes.
 * Each row's edit and delete buttons call closures that capture that row's order.
 */
using System;
using System.Collections.Generic;
using Economy;
using RensaTro;
using RensaTro.Enums;
using UnityEngine;
using UnityEngine.UI;

public class BuyOrdersUIManager : MonoBehaviour
{
    [SerializeField]
    private Transform parent;
    [SerializeField]
    private GameObject orderPrefab;
    [SerializeField]
    private GameObject windowPrefab;
    [SerializeField]
    private Button addOrderWindowButton;
    [SerializeField]
    private MarketPlaceWindow marketPlaceWindow;
    [SerializeField]
    private GameObject noBuyorders;

    /// <summary>
    /// Rows created by ShowOrders, destroyed at the start of the next rebuild.
    /// </summary>
    List<GameObject> orderUis = new List<GameObject>();
    private void Start()
    {
        ShowOrders();
        addOrderWindowButton.onClick.AddListener(OpenOrderWindow);
        BuyOrderManager.Instance.BuyOrdersChanged += BuyOrderChanged;
    }

    private void BuyOrderChanged(object sender, System.EventArgs e)
    {
        ShowOrders();
    }

    void ShowOrders()
    {
        foreach (var ui in orderUis)
        {
            Destroy(ui);
        }
        // If the window or its building is null, the lookup falls back to Guid.Empty.
        var buyOrders = BuyOrderManager.Instance.GetBuyOrdersForMarketplace(marketPlaceWindow?.building?._id ?? Guid.Empty);
        foreach (var order in buyOrders)
        {
            var go = Instantiate(orderPrefab, parent);
            var orderUI = go.GetComponent<BuyOrderUIItem>();
            orderUI.SetBuyOrder(order);
            // Each loop pass captures its own order and row, so every button acts on its own
            // order.
            orderUI.editButton.onClick.AddListener(() => EditBuyOrder(order));
            orderUI.deleteButton.onClick.AddListener(() => DeleteBuyOrder(order, go));

            orderUis.Add(go);
        }
        // The placeholder is shown only when the marketplace has no orders.
        noBuyorders.SetActive(buyOrders.Count == 0);

    }
    private void OpenOrderWindow()
    {
        // A new order gets the store definitions and this marketplace's id, and the game switches
        // to IN_MENU once the window has spawned.
        WindowManager.Instance.SpawnWindow(null, windowPrefab, go=>
        {
            go.GetComponent<EditBuyOrderWindow>().Init(marketPlaceWindow.GetStoreDefinitions(), marketPlaceWindow.building._id);
            StateManager.Instance().ChangeGameState(GameState.IN_MENU);
        });
    }

    void DeleteBuyOrder(BuyOrder order, GameObject go)
    {
        BuyOrderManager.Instance.DeleteBuyOrder(order.Id);
        // The row is destroyed right away, without waiting for a rebuild.
        Destroy(go);
    }
    void EditBuyOrder(BuyOrder order)
    {       
        WindowManager.Instance.SpawnWindow(null, windowPrefab, go =>
        {
            // Editing uses the Init overload that takes the existing order instead of a
            // marketplace id.
            go.GetComponent<EditBuyOrderWindow>().Init(order, marketPlaceWindow.GetStoreDefinitions());
            StateManager.Instance().ChangeGameState(GameState.IN_MENU);
        });
    }


    void OnDestroy()
    {
        // Unsubscribing here stops the manager from calling back into a destroyed component.
        BuyOrderManager.Instance.BuyOrdersChanged -= BuyOrderChanged;

    }
}
