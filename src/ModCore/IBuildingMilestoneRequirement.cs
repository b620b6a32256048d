/*
 * Extends the milestone requirement with a count, a building type id and flags for a specific
 * building and per-workstation counting.
 */
namespace ModCore
{
    public interface IBuildingMilestoneRequirement : IMilestoneRequirement
    {
        int Count { get; }
        bool SpecificBuilding { get; }
        long BuildingTypeId { get; }
        bool RequireCountForEachWorkstation { get; }
    }
}
