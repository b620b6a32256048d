/*
 * Fills a text tooltip for a recipe: the header gains the output count, the base text is set, then
 * one icon for each required component and each optional component is built under componentParent.
 * Icons from the previous call are destroyed first, so repeated calls for new recipes don't pile
 * up children.
 */
using System;
using System.Collections.Generic;
using RensaTro.Items;
using RensaTro.UI.Tooltip;
using UnityEngine;

public class ResourceRecipeTooltip : TextTooltip
{
    /// <summary>
    /// Prefabs that are generated at runtime. The register them and destroy them when they go out of scope
    /// </summary>
    private List<GameObject> instances = new List<GameObject>();

    [field: NonSerialized] protected override bool setLayoutElem { get; set; }

    [SerializeField] private GameObject componentPrefab;
    [SerializeField] private GameObject optionalComponentPrefab;
    [SerializeField] private Transform componentParent;

    public void SetResourceRecipeTooltip(ResourceRecipe recipe, string content, string header = "")
    {
        if (recipe == null)
        {
            return;
        }

        // A count other than one is appended to the header, e.g. header "Ingot" with
        // OutputQuantity 3 gives "Ingot (3)"; a null header then yields " (3)".
        if (recipe.OutputQuantity != 1)
        {
            header = $"{header} ({recipe.OutputQuantity})";
        }
        else
        {
            header = header ?? "";
        }

        base.SetTooltipText(content, header);
        ShowRecipe(recipe);
    }

    /// <summary>
    /// Destroys every tracked icon and empties the list, so it must run before a new set of icons
    /// is added.
    /// </summary>
    private void DeletePrefabs()
    {
        foreach (var instance in instances)
        {
            Destroy(instance);
        }

        instances.Clear();
    }

    private void ShowRecipe(ResourceRecipe recipe)
    {
        DeletePrefabs();

        foreach (var requirement in recipe.InternalRequirements)
        {
            var icon = Instantiate(componentPrefab, componentParent);
            icon.GetComponent<RequirementItemUI>().Init(requirement, true, true);
            instances.Add(icon);
        }
        
        foreach (var requirement in recipe.InternalOptionals)
        {
            var icon = Instantiate(optionalComponentPrefab, componentParent);
            icon.GetComponent<RequirementItemUI>().Init(requirement, true, true);
            instances.Add(icon);
        }
    }
}
