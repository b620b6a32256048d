/*
 * Declares a resource milestone requirement: which item or material to count, how many and over
 * what timeframe, with flags for gold, all-time stats and buying or selling.
 */
namespace ModCore
{
    public interface IResourceMilestoneRequirement : IMilestoneRequirement
    {
        bool IsGold { get; }
        bool AllTimeStat { get; }
        bool BuySell { get; }
        bool AnyMaterial { get; }
        ResourceFilterOption FilterOn { get; }
        bool AnyItem { get; }
        IResourceBase Resource { get; }
        int Count { get; }
        int Timeframe { get; }
    }
}
