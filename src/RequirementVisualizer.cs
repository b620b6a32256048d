/*
 * Shows a list of resource requirements through the base list spawner and initialises each spawned
 * row's RequirementItemUI as it is added. An optional gold requirement is appended to a copy, so
 * the caller's list is left unchanged. The row handler is subscribed on enable or on Init only
 * when no listeners exist yet, and it is removed on disable.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro.Items;
using UnityEngine;

public class RequirementVisualizer : BaseListSpawnerWindow<ResourceRequirement>
{
    void OnItemAddedToList(object sender, (ResourceRequirement item, GameObject instance) args)
    {
        args.instance.GetComponent<RequirementItemUI>().Init(args.item);
    }

    public void Init(List<ResourceRequirement> itemsToShow, ResourceRequirement goldRequirement = null)
    {
        if (!HasEventListeners())
        {
            ItemAdded += OnItemAddedToList;
        }

        if (goldRequirement != null)
        {
            var copy = itemsToShow.ToList();
            copy.Add(goldRequirement);
            itemsToShow = copy;
        }

        this.InitializeList(itemsToShow);
    }

    public void Clear()
    {
        this.InitializeList(new List<ResourceRequirement>());
    }

    void OnEnable()
    {
        if (!HasEventListeners())
        {
            ItemAdded += OnItemAddedToList;
        }
    }

    void OnDisable()
    {
        ItemAdded -= OnItemAddedToList;
    }
}
