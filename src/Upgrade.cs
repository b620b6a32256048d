/*
 * Serializable requirement types that a milestone checks. Each one pairs HasAllRequirements, which
 * tells whether the target is met, with GetProgress, which returns a (current, max) pair for
 * display, and both read live state from the grid, unlock and worker managers. The static From
 * factories copy an interface instance into the concrete serializable class that
 * MilestoneDefinition stores. UIElementLink pairs a UI element value with a scene object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Enums;
using static RensaTro.GridMap.Scripts.GridBuilder;
using DefaultNamespace;
using ModCore;

[Serializable]
public class UIElementLink
{
	public UIElement elem;
	public UnityEngine.GameObject instance;
}

[Serializable]
public class BuildingMilestoneRequirement : IBuildingMilestoneRequirement
{
	public BuildingMilestoneRequirement(int count, bool specificBuilding, long buildingTypeId,
		bool requireCountForEachWorkstation)
	{
		Count = count;
		SpecificBuilding = specificBuilding;
		BuildingTypeId = buildingTypeId;
		RequireCountForEachWorkstation = requireCountForEachWorkstation;
	}

	public bool HasAllRequirements()
	{
		return GetCount() >= Count;
	}

	public (int current, int max) GetProgress()
	{
		int count = GetCount();
		// Current is capped at Count, so 7 buildings against a target of 5 report (5, 5).
		return (count <= Count ? count : Count, Count);
	}

	/// <summary>
	/// Counts buildings in one of three modes: every building when neither flag is set, buildings
	/// of one type when SpecificBuilding is set, and otherwise the smallest per-type count.
	/// SpecificBuilding wins when both flags are set.
	/// </summary>
	private int GetCount()
	{
		if (!SpecificBuilding && !RequireCountForEachWorkstation)
		{
			return GridManager.GridBuilder.grid.GetAllGridObjectsBuildingsEnumerable().Count();
		}

		if (SpecificBuilding)
		{
			// The atelier is tracked as a single reference, so it counts as 0 or 1.
			if (BuildingTypeId == BuildingType.ArchitectAtelier)
			{
				if (GridManager.Instance.ArchitectAtelier == null)
				{
					return 0;
				}

				return 1;
			}

			if (BuildingTypeId == BuildingType.Decor)
			{
				return GridManager.GridBuilder.grid.GetAllGridObjectsBuildingsEnumerable()
					.Count(x => x.GridTypeDefinition is IBuildingDefinition definition && definition.IsDecor);
			}

			return GridManager.GridBuilder.grid.GetAllGridObjectsBuildingsEnumerable()
				.Count(x =>
					x.GridTypeDefinition is IBuildingDefinition definition &&
					definition.BuildingTypeId == BuildingTypeId);
		}
		else
		{
			// Buildings are grouped by type id; a grid object whose definition is not an
			// IBuildingDefinition makes the cast throw.
			List<IGrouping<long, GridObject>> list = GridManager.GridBuilder.grid.GetAllGridObjectsBuildingsEnumerable()
				.GroupBy(x => ((IBuildingDefinition)x.GridTypeDefinition).BuildingTypeId).ToList();
			// The smallest group counts only when the number of placed types is at least one less
			// than the number of building type keys. With 6 keys and groups of 3, 2, 4, 1 and 5
			// the result is 1, while with only 4 types placed it is 0.
			if (list.Count >= BuildingType.GetKeys().Count() - 1)
			{
				return list.Min(x => x.Count());
			}
		}

		return 0;
	}

	[field: UnityEngine.SerializeField] public int Count { get; private set; }
	[field: UnityEngine.SerializeField] public bool SpecificBuilding { get; private set; }
	[field: UnityEngine.SerializeField] public long BuildingTypeId { get; private set; }
	[field: UnityEngine.SerializeField] public bool RequireCountForEachWorkstation { get; private set; }

	public static BuildingMilestoneRequirement FromIBuildingMilestoneRequirement(
		IBuildingMilestoneRequirement buildingMilestoneRequirement)
	{
		return new BuildingMilestoneRequirement(buildingMilestoneRequirement.Count,
			buildingMilestoneRequirement.SpecificBuilding, buildingMilestoneRequirement.BuildingTypeId,
			buildingMilestoneRequirement.RequireCountForEachWorkstation);
	}
}

[Serializable]
public class BuildingResearchMilestoneRequirement : IBuildingResearchMilestoneRequirement
{
	[field: UnityEngine.SerializeField] public int QuantityAnyResearch { get; private set; } = 1;

	public BuildingResearchMilestoneRequirement(string researchKey)
	{
		ResearchKey = researchKey;
	}

	public bool HasAllRequirements()
	{
		if (!AnyResearch)
		{
			return UnlockablesManager.Instance.HasUnlockedBuilding(ResearchKey);
		}

		// Needs strictly more unlocked buildings than QuantityAnyResearch, so a quantity of 1 is
		// met at 2.
		return UnlockablesManager.Instance.UnlockedBuildingsCount() > QuantityAnyResearch;
	}

	public (int current, int max) GetProgress()
	{
		// Current is reported as 0 in both modes; max is 1 for a single key and
		// QuantityAnyResearch otherwise.
		if (!AnyResearch)
		{
			return (0, 1);
		}

		return (0, QuantityAnyResearch);
	}

	[field: UnityEngine.SerializeField] public string ResearchKey { get; private set; }
	[field: UnityEngine.SerializeField] public bool AnyResearch { get; private set; }

	public static BuildingResearchMilestoneRequirement FromIBuildingResearchMilestoneRequirement(
		IBuildingResearchMilestoneRequirement buildingResearchRequirement)
	{
		// The research key, AnyResearch and QuantityAnyResearch are carried over.
		return new BuildingResearchMilestoneRequirement(buildingResearchRequirement.ResearchKey)
		{
			AnyResearch = buildingResearchRequirement.AnyResearch,
			QuantityAnyResearch = buildingResearchRequirement.QuantityAnyResearch
		};
	}
}

[Serializable]
public class EfficiencyMilestoneRequirement : IEfficiencyMilestoneRequirement
{
	public bool HasAllRequirements()
	{
		var workers = WorkerManager.Instance.GetWorkers();
		// Met when both values returned by GetWorkers are equal.
		return workers.Item1 == workers.Item2;
	}

	public (int current, int max) GetProgress()
	{
		return (0, 1);
	}
}

public class HarborMilestone : IEfficiencyMilestoneRequirement
{
	public bool HasAllRequirements()
	{
		// Met once the grid manager holds a harbor reference.
		return GridManager.Instance.Harbor != null;
	}

	public (int current, int max) GetProgress()
	{
		return (0, 1);
	}
}
