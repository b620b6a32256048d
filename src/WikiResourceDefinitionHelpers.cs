/*
 * Hides resource definitions that match an entry in itemsToNotShow, which holds a single entry
 * with ItemType.None and SpecificItemType.NoItem.
 */
using RensaTro.Enums;
using RensaTro.Items;
using ModCore;
using System.Collections.Generic;
using System.Linq;

public static class WikiResourceDefinitionHelpers
{
    private static List<ResourceBase> itemsToNotShow = new List<ResourceBase>()
    {
        new ResourceBase(new List<long>(), (long)ItemType.None, (long)SpecificItemType.NoItem, false, 0, null, DifficultyToCreate.None, RarityTier.None, false)
    };

    public static IEnumerable<ResourceDefinition> FilterOutItemsToNotShow(this IEnumerable<ResourceDefinition> source)
    {
        // Combined resources match on ItemTypeId, all others on SpecificItemTypeId.
        var hiddenItems = source.Where(x => itemsToNotShow.Any(r =>
            (x.InternalResource.Combined && x.InternalResource.ItemTypeId == r.ItemTypeId) ||
            (!x.InternalResource.Combined && x.InternalResource.SpecificItemTypeId == r.SpecificItemTypeId)));

        // Except also drops duplicates from the result, and source is enumerated twice.
        return source.Except(hiddenItems);
    }
}
