/*
 * Lists the requirement kinds a milestone reports through IMilestoneDefinition.RequirementType.
 */
namespace ModCore
{
    public enum MilestoneRequirementType
    {
        Resource,
        Building,
        Road,
        Worker,
        BuildingResearch,
        MaterialResearch,
        StatsKey,
        SpecialMilestone
    }
}
