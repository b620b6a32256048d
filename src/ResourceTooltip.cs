/*
 * Fills a text tooltip for one resource: a missing header falls back to the resource's first
 * localised key, a price badge shows its sell value for one unit, and each of its components is
 * shown as an icon. Icons from the previous call are destroyed before new ones are made, so the
 * tooltip can be reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Items;
using RensaTro.UI.Tooltip;
using UnityEngine;

public class ResourceTooltip : TextTooltip
{
    /// <summary>
    /// Prefabs that are generated at runtime. The register them and destroy them when they go out of scope
    /// </summary>
    private List<GameObject> instances = new List<GameObject>();

    [field: NonSerialized] protected override bool setLayoutElem { get; set; }

    [SerializeField] private GameObject componentPrefab;
    [SerializeField] private Transform componentParent;
    [SerializeField] private GameObject price;

    public void SetResourceTooltip(ResourceBase resource, string content, string header = "")
    {
        if (resource is null)
        {
            return;
        }

        if (string.IsNullOrEmpty(header))
        {
            header = resource?.GetResourceKeys().First().Localised;
        }

        base.SetTooltipText(content, header);

        price.SetActive(true);
        var sellAmount = MonoSingleton<Economy.EconomyService>.Instance.CalculateSellPriceForItem(resource, 1);
        // Rounds to the nearest multiple of five, e.g. 12 gives 2.4, then 2, then 10, and 13 gives
        // 15; Math.Round by default sends exact halves to the even value.
        var displaySell = 5 * (int)Math.Round(sellAmount / 5.0);
        price.GetComponentInChildren<TMPro.TMP_Text>().SetText($"{displaySell}");

        var list = resource.Components.ToList();
        ShowComponents(list);
    }

    private void DeletePrefabs()
    {
        foreach (var instance in instances)
        {
            Destroy(instance);
        }

        instances.Clear();
    }

    private void ShowComponents(List<ResourceBase> resources)
    {
        DeletePrefabs();

        foreach (var resource in resources)
        {
            var icon = Instantiate(componentPrefab, componentParent);
            icon.GetComponent<RequirementItemUI>().Init(new ResourceRequirement(resource, 1, false), false, true);
            instances.Add(icon);
        }
    }
}
