/*
 * Declares a milestone requirement that adds only a count to the base contract.
 */
namespace ModCore
{
    public interface IWorkerMilestoneRequirement : IMilestoneRequirement
    {
        int Count { get; }
    }
}
