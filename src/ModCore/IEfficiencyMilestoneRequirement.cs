/*
 * Marks a milestone requirement kind that adds nothing to the base contract.
 */
namespace ModCore
{
    public interface IEfficiencyMilestoneRequirement : IMilestoneRequirement
    {
    }
}
