/*
 * Describes a milestone through localization keys for its title and description, an icon, the
 * milestones it depends on, an achieved flag and a category. RequirementType names its kind of
 * requirement. Typed properties, one for each requirement interface, carry the details, and a
 * SpecialMilestones value names a special milestone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ModCore
{
    public interface IMilestoneDefinition
    {
        string TitleKey { get; }
        string DescriptionKey { get; }
        Sprite Icon { get; }
        List<IMilestoneDefinition> PrerequisiteMilestones { get; }
        bool Achieved { get; }
        MilestoneCategory Category { get; }
        MilestoneRequirementType RequirementType { get; }
        IResourceMilestoneRequirement ResourceMilestoneRequirement { get; }
        IBuildingMilestoneRequirement BuildingRequirement { get; }
        IRoadMilestoneRequirement RoadRequirement { get; }
        IBuildingResearchMilestoneRequirement BuildingResearchRequirement { get; }
        IStatsKeyRequirement StatsKeyRequirement { get; }
        IWorkerMilestoneRequirement WorkerRequirement { get; }
        SpecialMilestones SpecialMilestoneRequirement { get; }
    }
}
