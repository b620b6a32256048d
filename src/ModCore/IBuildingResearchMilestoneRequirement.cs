/*
 * Extends the milestone requirement with a research key, an any-research flag and a quantity for
 * it.
 */
namespace ModCore
{
    public interface IBuildingResearchMilestoneRequirement : IMilestoneRequirement
    {
        string ResearchKey { get; }
        bool AnyResearch { get; }
        int QuantityAnyResearch { get; }
    }
}
