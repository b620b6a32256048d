/*
 * Shows the active world event on a notice board: its localised name and one item tile per
 * requested resource. Start applies the current event at once and then subscribes to
 * WorldEventChanged, and OnDestroy unsubscribes; each change destroys the old tiles before
 * building new ones.
 */
using RensaTro.UI;
using TMPro;
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Items;
using RensaTro.Utils;
using ModCore;
using System.Collections.Generic;
using UnityEngine;
using WorldEvent;

public class NoticeBoardWindow : BaseBuildingWindow
{
    [SerializeField]
    private TMP_Text eventText;
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private GameObject parent;

    [SerializeField]
    private GameObject dynamicArticle;

    /// <summary>
    /// Tiles for the current event, destroyed on the next change.
    /// </summary>
    private List<GameObject> resources = new List<GameObject>();

    private void Start()
    {
        var eventData = MonoSingleton<WorldEventManager>.Instance.GetActiveEvent();
        OnWorldEventChanged(null, eventData);
        MonoSingleton<WorldEventManager>.Instance.WorldEventChanged += OnWorldEventChanged;
        Initialize();
    }

    private void OnDestroy()
    {
        MonoSingleton<WorldEventManager>.Instance.WorldEventChanged -= OnWorldEventChanged;
    }
    private void OnWorldEventChanged(object sender, (List<ResourceBase> requestedRes, float refilTime, int coinCost, BuyHistoryType boughtResHistory, string text, string name) e)
    {
        resources.ForEach(x => Destroy(x));
        eventText.text = LocalisationSystem.GetLocalisedValue(e.name);

        // Without a request list the article is hidden; otherwise each resource gets a tile with a
        // requirement of 1, and the article is shown only once a tile is made.
        if (e.requestedRes == null)
        {
            resources = new List<GameObject>();
            dynamicArticle.SetActive(false);
        }
        else
        {
            resources = e.requestedRes.Select(x =>
            {
                dynamicArticle.SetActive(true);
                var instance = Instantiate(prefab, parent.transform);
                instance.GetComponent<InventoryItemUI>().InitializeWithoutQuantity(null, new ResourceRequirement(x, 1, false));
                return instance;
            }).ToList();
        }
    }
}
