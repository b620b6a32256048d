/*
 * Summary panel shown when a shipment has returned, listing the faction score change, items sold,
 * items used in requests, items bought, and items bid on but not bought. Init first clears earlier
 * summary rows. It then spawns one row per order under the sell or buy parent, moving each
 * section's header and empty label to the end before its rows so the sections stack in order.
 * Confirming cleans the harbor's shipments, hides the panel, clears the harbor window's manifests
 * and refreshes its visuals. The confirm listener is dropped on disable so a later Init does not
 * stack handlers.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using RensaTro.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShipmentReturnedOverview : MonoBehaviour
{
    [SerializeField]
    Button _confirmButton;

    [SerializeField]
    FactionLevelVisualizer _factionLevelVisualizer;

    [SerializeField]
    TMP_Text _factionNameIncrease;

    [SerializeField]
    TMP_Text _itemsUsedInRequests;

    [SerializeField]
    TMP_Text _itemsThatCouldntBeBought;

    [SerializeField]
    TMP_Text _itemsSoldEmpty;

    [SerializeField]
    TMP_Text _itemsUsedInRequestsEmpty;

    [SerializeField]
    TMP_Text _itemsBoughtEmpty;

    [SerializeField]
    TMP_Text _itemsThatCouldntBeBoughtEmpty;

    [SerializeField]
    GameObject itemPrefab;

    [SerializeField]
    Transform sellParent;

    [SerializeField]
    Transform buyParent;
    
    Harbor _harbor;
    
    HarborWindow _harborWindow;

    public void Init(Harbor harbor, HarborWindow harborWindow)
    {
        _harbor = harbor;
        _harborWindow = harborWindow;

        var s = harbor.Shipment.totalFactionScoreIncrease;

        var solditems = harbor.Shipment.soldItems;

        var itemsUsedInRequests = harbor.Shipment.requestItems;

        var boughtItems = harbor.ReturnShipment.boughtItems;

        // For each bid, subtracts the counts of all bought orders with the same resource; a bid of
        // 5 with purchases of 2 and 1 leaves 2 unbought, and fully bought bids drop out through
        // the Count filter.
        var itemsThatCouldntBeBought = harbor.Shipment.itemsToBidOn
                .GroupJoin(
                    boughtItems,
                    p => p.InnerResource,
                    q => q.InnerResource,
                    (p, q) => new MarketOrder(
                        p.InnerResource,
                        p.Count - q.Sum(item => item.Count),
                        p.OfferedPrice,
                        p.DayPrice))
                .Where(p => p.Count > 0)
                .ToList();

        _factionLevelVisualizer.Init(harbor.Shipment.faction);
        var factionName = MonoSingleton<FactionManager>.Instance
            .GetFactionDefinition(harbor.Shipment.faction).FactionDetails.Name;
        // The sign is written separately from the magnitude, so a drop of 4 shows as "(-4)" while
        // a gain of 4 shows as "(+4)" and zero as "(+0)".
        _factionNameIncrease.SetText(string.Format("{0} ({1}{2})", factionName, s < 0 ? "-" : "+", Mathf.Abs(s)));
        _confirmButton.onClick.AddListener(CloseSummary);

        CleanUp();
        ShowSoldItems(solditems);
        ShowItemsUsedInRequests(itemsUsedInRequests);
        ShowBoughtItems(boughtItems);
        ShowItemsThatCouldNotBeBought(itemsThatCouldntBeBought);

    }

    private void CleanUp()
    {
        // Children are matched by name, so only objects whose name contains that text are
        // destroyed and every other child of the parent is left in place.
        foreach (Transform child in sellParent.transform)
        {
            if (child.transform.name.Contains("ShipmentSummaryItem"))
            {
                Destroy(child.gameObject);
            }
        }
        
        foreach (Transform child in buyParent.transform)
        {
            if (child.transform.name.Contains("ShipmentSummaryItem"))
            {
                Destroy(child.gameObject);
            }
        }
    }

    private void ShowSoldItems(List<MarketOrder> items)
    {
        _itemsSoldEmpty.gameObject.SetActive(!items.Any());
        SpawnItems(items, sellParent);

    }

    private void ShowItemsUsedInRequests(List<MarketOrder> items)
    {
        // The header, the empty label and then the rows are each moved to the end in that order,
        // which places this section after the sold rows already under sellParent.
        _itemsUsedInRequests.transform.SetAsLastSibling();
        _itemsUsedInRequestsEmpty.gameObject.SetActive(!items.Any());
        _itemsUsedInRequestsEmpty.transform.SetAsLastSibling();
        SpawnItems(items, sellParent);

    }

    private void ShowBoughtItems(List<MarketOrder> items)
    {
        _itemsBoughtEmpty.gameObject.SetActive(!items.Any());
        SpawnItems(items, buyParent);
    }

    private void ShowItemsThatCouldNotBeBought(List<MarketOrder> items)
    {
        _itemsThatCouldntBeBought.transform.SetAsLastSibling();
        _itemsThatCouldntBeBoughtEmpty.gameObject.SetActive(!items.Any());
        _itemsThatCouldntBeBoughtEmpty.transform.SetAsLastSibling();
        SpawnItems(items, buyParent);
    }

    private void SpawnItems(List<MarketOrder> items, Transform parent)
    {
        foreach (var order in items)
        {
            var spawnedItem = Instantiate(itemPrefab, parent);
            spawnedItem.GetComponent<ShipmentSummaryItem>().Init(order);
        }
    }

    private void CloseSummary()
    {
        _harbor.CleanShipments();
        gameObject.SetActive(false);
        _harborWindow.ClearManifests();
        _harborWindow.UpdateShippingVisuals();
    }

    private void OnDisable()
    {
        _confirmButton.onClick.RemoveAllListeners();
    }
}
