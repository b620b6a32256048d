/*
 * Shows the history list for the marketplace currently open in marketPlaceWindow, using the
 * list-spawning base window. On enable it subscribes to new history records and to the base's
 * ItemAdded, then fills the list from the manager. Each spawned row is initialised and moved to
 * the top, so the newest records appear first.
 */
using RensaTro;
using RensaTro.Enums;

using System;
using System.Collections.Generic;


using UnityEngine;

public class BuyHistoryUIManager : BaseListSpawnerWindow<BuyHistoryItem>
{
    [SerializeField] private MarketPlaceWindow marketPlaceWindow;
    private void OnItemAddedToList(object sender, (BuyHistoryItem, GameObject) e)
    {
        e.Item2.GetComponent<BuyHistoryItemUI>().Init(e.Item1);
        // Moving the row to the first sibling puts the latest record at the top of the layout.
        e.Item2.transform.SetAsFirstSibling();
    }

    void ShowHistory(List<BuyHistoryItem> historyItemsToShow)
    {
        InitializeList(historyItemsToShow);
    }

    void AddOrder(object sender, (Guid,BuyHistoryItem) e)
    {
        // Records for any other marketplace are ignored.
        if (e.Item1 == marketPlaceWindow.building._id)
            ListItems.Add(e.Item2);
    }

    private void OnEnable()
    {
        BuyHistoryManager.Instance.BuyHistoryAdded += AddOrder;
        ItemAdded += OnItemAddedToList;
        ShowHistory(BuyHistoryManager.Instance.GetForMarketPlace(marketPlaceWindow.building._id));
    }

    private void OnDisable()
    {
        // Both handlers are removed while the window is hidden, so records added in the meantime
        // are not shown until the list is rebuilt on the next enable.
        BuyHistoryManager.Instance.BuyHistoryAdded -= AddOrder;
        ItemAdded -= OnItemAddedToList;
    }
}
