/*
 * A milestone asset holds localization keys, an icon, prerequisite milestones and one requirement
 * object for each kind of requirement. RequirementType picks which of those requirements
 * GetProgress reads. IsPossibleToProgress lets a milestone progress only once all its
 * prerequisites are Achieved. FromIMilestoneDefinition turns any IMilestoneDefinition into a
 * concrete asset by passing its fields through the constructor, which converts each prerequisite
 * and requirement through its own From factory. Special milestones keep no requirement object;
 * MilestoneHelpers builds a fresh one from the SpecialMilestones value on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Enums;
using DefaultNamespace;
using ModCore;
using UnityEngine;

[Serializable, CreateAssetMenu(fileName = "MileStone", menuName = "RensaTro/Milestones/Milestone")]
public class MilestoneDefinition : ScriptableObject, ICloneable, IMilestoneDefinition, ITreeViewItem
{
	public bool IsSteamAchievement;
	public string SteamAchievementID;
	[field: SerializeField] public string TitleKey { get; private set; }
	[field: SerializeField] public string DescriptionKey { get; private set; }
	[field: SerializeField] public Sprite Icon { get; private set; }
	[field: SerializeField] public long BuildingTypeId { get; private set; }

	/// <summary>
	/// A new list is built on every read, so adding to or removing from the result does not change
	/// InternalPrerequisiteMilestones.
	/// </summary>
	public List<IMilestoneDefinition> PrerequisiteMilestones => InternalPrerequisiteMilestones.Cast<IMilestoneDefinition>().ToList();

	[field: Tooltip("Empty for auto tutorial assignment. Has to be filled in for milestones itself")]
	[field: SerializeField] public List<MilestoneDefinition> InternalPrerequisiteMilestones { get; set; }

	[field: SerializeField] public bool Achieved { get; set; }
	[field: SerializeField] public MilestoneCategory Category { get; set; }
	[field: SerializeField] public MilestoneRequirementType RequirementType { get; private set; }

	public IResourceMilestoneRequirement ResourceMilestoneRequirement => InternalResourceMilestoneRequirement;
	[field: SerializeField] public ResourceMilestoneRequirement InternalResourceMilestoneRequirement { get; private set; }

	public IBuildingMilestoneRequirement BuildingRequirement => InternalBuildingRequirement;

	[field: SerializeField] public BuildingMilestoneRequirement InternalBuildingRequirement { get; private set; }

	public IRoadMilestoneRequirement RoadRequirement => InternalRoadRequirement;

	[field: SerializeField] public RoadMilestoneRequirement InternalRoadRequirement { get; private set; }

	public IBuildingResearchMilestoneRequirement BuildingResearchRequirement => InternalBuildingResearchRequirement;
	[field: SerializeField] public BuildingResearchMilestoneRequirement InternalBuildingResearchRequirement { get; private set; }

	public IStatsKeyRequirement StatsKeyRequirement => InternalStatsKeyRequirement;
	[field: SerializeField] public StatsKeyRequirement InternalStatsKeyRequirement { get; private set; }
	public IWorkerMilestoneRequirement WorkerRequirement => InternalWorkerRequirement;

	[field: SerializeField] public WorkerMilestoneRequirement InternalWorkerRequirement { get; private set; }

	[field: SerializeField] public SpecialMilestones SpecialMilestoneRequirement { get; private set; }

	public MilestoneDefinition(string titleKey,
		string descriptionKey,
		Sprite icon,
		List<IMilestoneDefinition> internalPrerequisiteMilestones,
		bool achieved,
		MilestoneCategory category,
		MilestoneRequirementType requirementType,
		IResourceMilestoneRequirement internalResourceMilestoneRequirement,
		IBuildingMilestoneRequirement internalBuildingRequirement,
		IRoadMilestoneRequirement internalRoadRequirement,
		IBuildingResearchMilestoneRequirement internalBuildingResearchRequirement,
		IWorkerMilestoneRequirement internalWorkerRequirement,
		SpecialMilestones specialMilestoneRequirement
	)
	{
		TitleKey = titleKey;
		DescriptionKey = descriptionKey;
		Icon = icon;
		// Each prerequisite is converted recursively through FromIMilestoneDefinition, so the
		// whole prerequisite chain is rebuilt as new MilestoneDefinition objects rather than
		// shared with the source. A null list makes Select throw.
		InternalPrerequisiteMilestones = internalPrerequisiteMilestones.Select(FromIMilestoneDefinition).ToList();
		Achieved = achieved;
		Category = category;
		RequirementType = requirementType;
		// The StatsKey requirement is not among the constructor parameters;
		// FromIMilestoneDefinition assigns it after construction.
		InternalResourceMilestoneRequirement = global::ResourceMilestoneRequirement.FromIResourceMilestoneRequirement(internalResourceMilestoneRequirement);
		InternalBuildingRequirement = BuildingMilestoneRequirement.FromIBuildingMilestoneRequirement(internalBuildingRequirement);
		InternalRoadRequirement = RoadMilestoneRequirement.FromIRoadMilestoneRequirement(internalRoadRequirement);
		InternalWorkerRequirement = WorkerMilestoneRequirement.FromIWorkerMilestoneRequirement(internalWorkerRequirement);
		InternalBuildingResearchRequirement = BuildingResearchMilestoneRequirement.FromIBuildingResearchMilestoneRequirement(internalBuildingResearchRequirement);
		SpecialMilestoneRequirement = specialMilestoneRequirement;
	}

	/// <summary>
	/// Returns true when there are no prerequisites. Otherwise every prerequisite must have
	/// Achieved set, so two prerequisites with only one achieved gives false.
	/// </summary>
	public bool IsPossibleToProgress()
	{
		if (PrerequisiteMilestones != null && PrerequisiteMilestones.Any())
		{
			return PrerequisiteMilestones.All(x => x.Achieved);
		}

		return true;
	}

	/// <summary>
	/// Dispatches on RequirementType and returns that requirement's (current, max) pair. For
	/// example, a Building milestone needing 5 buildings with 3 placed gives (3, 5). Values with no
	/// case give (0, 0).
	/// </summary>
	public (int current, int max) GetProgress()
	{
		switch (RequirementType)
		{
			case MilestoneRequirementType.Resource:
				return ResourceMilestoneRequirement.GetProgress();
			case MilestoneRequirementType.Building:
				return BuildingRequirement.GetProgress();
			case MilestoneRequirementType.Road:
				return RoadRequirement.GetProgress();
			case MilestoneRequirementType.SpecialMilestone:
				// A new special requirement object is made on every call, so nothing is cached
				// between progress checks.
				return MilestoneHelpers.GetSpecialRequirement(SpecialMilestoneRequirement).GetProgress();
			case MilestoneRequirementType.BuildingResearch:
				return BuildingResearchRequirement.GetProgress();
			case MilestoneRequirementType.Worker:
				return WorkerRequirement.GetProgress();
			case MilestoneRequirementType.StatsKey:
				return StatsKeyRequirement.GetProgress();
			default:
				return (0, 0);
		}
	}

	/// <summary>
	/// MemberwiseClone is shallow: the clone shares the prerequisite list and the requirement
	/// objects with the original.
	/// </summary>
	public object Clone()
	{
		return this.MemberwiseClone();
	}
	
	public static MilestoneDefinition FromIMilestoneDefinition(IMilestoneDefinition milestoneDefinition)
	{
		var copy = new MilestoneDefinition(milestoneDefinition.TitleKey, milestoneDefinition.DescriptionKey, milestoneDefinition.Icon,
			milestoneDefinition.PrerequisiteMilestones, milestoneDefinition.Achieved, milestoneDefinition.Category, milestoneDefinition.RequirementType,
			milestoneDefinition.ResourceMilestoneRequirement, milestoneDefinition.BuildingRequirement,
			milestoneDefinition.RoadRequirement, milestoneDefinition.BuildingResearchRequirement,
			milestoneDefinition.WorkerRequirement, milestoneDefinition.SpecialMilestoneRequirement);
		// The as cast leaves the requirement null when the source holds some other
		// IStatsKeyRequirement implementation.
		copy.InternalStatsKeyRequirement = milestoneDefinition.StatsKeyRequirement as global::StatsKeyRequirement;
		return copy;
	}

	/// <summary>
	/// Each prerequisite is cast to ITreeViewItem; one that does not implement it makes the cast
	/// throw InvalidCastException.
	/// </summary>
	public List<ITreeViewItem> GetPrerequisites()
	{
		return PrerequisiteMilestones.Select(x => (ITreeViewItem)x).ToList();
	}
}

public static class MilestoneHelpers
{
	/// <summary>
	/// Maps a SpecialMilestones value to a newly created requirement, and values without a case
	/// fall back to EmptySpecialRequirement. Research1 and Research5 share one class and differ
	/// only in the required count.
	/// </summary>
	public static IMilestoneRequirement GetSpecialRequirement(this SpecialMilestones milestone)
	{
		IMilestoneRequirement requirement;
		switch (milestone)
		{
			case SpecialMilestones.HappinessFull:
				requirement = new EfficiencyMilestoneRequirement();
				break;
			case SpecialMilestones.HarborPlaced:
				requirement = new HarborMilestone();
				break;
			case SpecialMilestones.RequestFilledAll:
				requirement = new MrWorldwideMilestone();
				break;
			case SpecialMilestones.Research1:
				requirement = new MaterialReseachRequirement(1);
				break;
			case SpecialMilestones.Research5:
				requirement = new MaterialReseachRequirement(5);
				break;
			case SpecialMilestones.Research10:
				requirement = new Nerd();
				break;
			case SpecialMilestones.MoveCamera:
				requirement = new MoveCamera();
				break;
			case SpecialMilestones.RotateCamera:
				requirement = new RotateCamera();
				break;
			default:
				requirement = new EmptySpecialRequirement();
				break;
		}

		return requirement;
	}
}

/// <summary>
/// Fallback for unmapped special milestones; it is never met.
/// </summary>
public class EmptySpecialRequirement : IMilestoneRequirement
{
	public bool HasAllRequirements()
	{
		return false;
	}

	public (int current, int max) GetProgress()
	{
		return (0, -1);
	}
}

public class MrWorldwideMilestone : IEfficiencyMilestoneRequirement
{
	public bool HasAllRequirements()
	{
		// Every Faction enum value must have at least one completed request, read from a custom
		// stat named "requests_completed_" followed by the lowercased faction name.
		var factions = System.Enum.GetValues(typeof(Faction));
		bool sum = true;
		// The loop stops at the first faction without a completed request. With no Faction values
		// the result stays true.
		foreach (var faction in factions)
		{
			sum = ItemStatsManager.Instance.GetCustomStat("requests_completed_" + faction.ToString().ToLower()) >= 1;
			if (!sum)
			{
				break;
			}
		}
		return sum;
	}

	public (int current, int max) GetProgress()
	{
		var factions = System.Enum.GetValues(typeof(Faction));
		// Counts the factions with at least one completed request against the total number of
		// factions, so 3 of 5 factions served gives (3, 5).
		return (factions.Cast<object>().Count(faction => ItemStatsManager.Instance.GetCustomStat("requests_completed_" + faction.ToString().ToLower()) >= 1), factions.Length);
	}
}

public class MaterialReseachRequirement : IEfficiencyMilestoneRequirement
{
	/// <summary>
	/// Both checks subtract this from the unlock count, so only unlocks beyond this base count
	/// toward the target.
	/// </summary>
	private const int DefaultUnlockedMaterials = 13;
	
	private int MaterialUnlocksRequired { get; }

	public MaterialReseachRequirement(int materialUnlocksRequired)
	{
		MaterialUnlocksRequired = materialUnlocksRequired;
	}
	public bool HasAllRequirements()
	{
		// Loads every asset carrying both the "research" and the "material" label, and blocks
		// until loading ends before the unlock count is read.
		UnityEngine.AddressableAssets.Addressables.LoadAssetsAsync<MaterialResearchDefinition>(new List<string> {
			"research",
			"material"
		}, _ => {}, UnityEngine.AddressableAssets.Addressables.MergeMode.Intersection).WaitForCompletion();

		// For Research5 with 18 material unlocks, 18 - 13 = 5, which meets the target of 5.
		return UnlockablesManager.Instance.materialUnlocks.Count - DefaultUnlockedMaterials >= MaterialUnlocksRequired; 
	}

	public (int current, int max) GetProgress()
	{
		// Current is not clamped to the required count, so it can exceed max once more materials
		// are researched.
		return (UnlockablesManager.Instance.UnlockedMaterialsCount() - DefaultUnlockedMaterials, MaterialUnlocksRequired); 
	}
}
