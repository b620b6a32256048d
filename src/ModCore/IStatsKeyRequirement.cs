/*
 * Marks a stats-key milestone requirement that adds nothing to the base contract.
 */
namespace ModCore
{
    public interface IStatsKeyRequirement : IMilestoneRequirement
    {
    }
}
