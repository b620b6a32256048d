/*
 * Base contract for milestone requirements: whether all are met, and progress as a current and max
 * pair.
 */
namespace ModCore
{
    public interface IMilestoneRequirement
    {
        bool HasAllRequirements();
        (int current, int max) GetProgress();
    }
}
