/*
 * Shows a resource tooltip after a half-second hover, taking the resource from the first source
 * that has one: the linked InventoryItemUI, then the linked SelectableInventoryItemUI, then the
 * directly assigned Resource. Resources from the two UI components are shown as they are, while
 * the assigned Resource must pass the type, emptiness and wildcard checks first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.UI.Tooltip;

public class ResourceTooltipTrigger : TextTooltipTrigger
{
    public InventoryItemUI item;
    public SelectableInventoryItemUI selectableItem;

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

    protected override IEnumerator ShowTooltip()
    {
        yield return WaitForUnscaledSeconds(0.5f);

        if (!(item is null) && !(item.resourceBase is null))
        {
            TooltipManager.ShowTooltipResource(item.resourceBase, "", "", true);
        }
        else if (!(selectableItem is null) && !(selectableItem.Resource is null))
        {
            TooltipManager.ShowTooltipResource(selectableItem.Resource, "", "", true);

        }
        else if (!(Resource is null) && Resource != (ResourceBase)null && Resource != (ResourceBase)null)
        {
            // Requires ItemTypeId to be set for combined resources and SpecificItemTypeId
            // otherwise, plus a non-empty resource whose specific type is not in the wildcard
            // list.
            if ((Resource.Combined ? Resource.ItemTypeId != (long)ItemType.None : Resource.SpecificItemTypeId != (long)SpecificItemType.None) && (!Resource.IsEmpty() && IsNotAWildCard(Resource.SpecificItemTypeId)))
            {
                TooltipManager.ShowTooltipResource(Resource, "", "", true);
            }
        }
    }

    private bool IsNotAWildCard(long specificItemType)
    {
        // True only when the id differs from all seven listed entries, NoItem included.
        return wildcards.All(x => (long)x != specificItemType);
    }
}
