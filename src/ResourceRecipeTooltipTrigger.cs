/*
 * Shows a recipe tooltip after a half-second hover, either for the recipe selected in a linked
 * SelectableRecipeUI or for a directly assigned Resource. The source item and building type id are
 * resolved, the item's definition is duplicated for that building with no material, and the first
 * of its private recipes made in that building is handed to TooltipManager with the localised
 * resource name as header. A Resource counts only when isUsingResource accepts it, and then it
 * wins over the recipe UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.UI.Tooltip;

public class ResourceRecipeTooltipTrigger : TextTooltipTrigger
{
    public SelectableRecipeUI recipeUI;

    private List<SpecificItemType> wildcards = new List<SpecificItemType>()
    {
        SpecificItemType.NoItem,
        SpecificItemType.WildCardAnyIngot,
        SpecificItemType.WildCardAnyOre,
        SpecificItemType.WildCardAnyMaterial,
        SpecificItemType.WildCardAnyHeatSource,
        SpecificItemType.WildCardAnyFinishedItem,
        SpecificItemType.WildCardAnyValidItem
    };

    /// Not serialized as prefabs are assigned when duplicated
    [field: NonSerialized] protected override bool _alwaysShow { get; set; } = true;

    /// <summary>
    /// Not serialized as this will be set manually when duplicating the prefab
    /// </summary>
    [NonSerialized] public RensaTro.Items.ResourceBase Resource;
    [NonSerialized] public long BuildingId;
    protected override IEnumerator ShowTooltip()
    {
        yield return WaitForUnscaledSeconds(0.5f);

        // We're hovering over a SelectableRecipeUI that's expanded... don't show the tooltip
        if (recipeUI != null && recipeUI.dropdown.IsExpanded)
        {
            yield break;
        }

        if (recipeUI == null && !isUsingResource())
        {
            yield break;
        }

        var item = isUsingResource() ? Resource : recipeUI?.currentlySelectedRecipe;
        var buildingTypeId = recipeUI == null ? BuildingId : recipeUI.BuildingTypeId;
        var shit = MonoSingleton<ResourceDefinitionManager>.Instance.getResourceItemDefinition(item).DuplicateForMaterial((long)MaterialItemType.None, buildingTypeId);
        TooltipManager.ShowTooltipResourceRecipe(shit.InternalPrivateRecipes.FirstOrDefault(x => x.BuildingTypeId == buildingTypeId), "", shit.InternalResource.GetResourceKey().Localised, true);
    }
    
    private bool isUsingResource()
    {
        // Accepts a Resource only if it is set, its type id is not None (ItemTypeId when Combined,
        // SpecificItemTypeId otherwise), it is not empty, and its specific type is not one of the
        // wildcard entries.
        return !(Resource is null) && Resource != (ResourceBase)null && Resource != (ResourceBase)null && ((Resource.Combined ? Resource.ItemTypeId != (long)ItemType.None : Resource.SpecificItemTypeId != (long)SpecificItemType.None) && (!Resource.IsEmpty() && IsNotAWildCard(Resource.SpecificItemTypeId)));
    }

    private bool IsNotAWildCard(long specificItemType)
    {
        return wildcards.All(x => (long)x != specificItemType);
    }
}
