namespace ModCore
{
    public interface IBuildingResearchMilestoneRequirement : IMilestoneRequirement
    {
        string ResearchKey { get; }
    }
}
