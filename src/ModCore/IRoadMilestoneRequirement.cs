/*
 * Declares a road-count milestone requirement that can be limited to one road type or to bridges,
 * or counted for each road.
 */
namespace ModCore
{
    public interface IRoadMilestoneRequirement : IMilestoneRequirement
    {
        int Count { get; }
        bool SpecificRoad { get; }
        long RoadTypeId { get; }
        bool RequireCountForEachRoad { get; }
        bool OnlyBridges { get; }
    }
}
