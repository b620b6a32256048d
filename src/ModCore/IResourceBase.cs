/*
 * Declares an item's identity and crafting traits: item and material type ids, whether it is
 * combined, creation difficulty, rarity of its specific item, and heat-source data.
 */
using System.Collections.Generic;

namespace ModCore
{
    public interface IResourceBase
    {
        bool Combined { get; }
        List<long> MaterialItemTypeIds { get; }
        long ItemTypeId { get; }
        long SpecificItemTypeId { get; }
        DifficultyToCreate DifficultyToCreate { get; }
        RarityTier RarityTierForSpecificItem { get; }
        bool IsPossibleHeatSource { get; }
        int ProvidesHeatForTicks { get; }
    }
}
