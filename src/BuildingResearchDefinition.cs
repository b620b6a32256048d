/*
 * Describes one research node, made as an editor asset, that unlocks either a building or a road.
 * It links to prerequisite nodes and lists resource requirements, a gold cost and an optional
 * faction-level gate. The tree view walks the prerequisites through GetPrerequisites, and a node
 * can progress only once all of them are achieved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.GridMap.Scripts;
using ModCore;
using Research;
using UnityEngine;

[CreateAssetMenu(fileName = "GridResearch", menuName = "RensaTro/Research/GridItem")]
[Serializable]
public class BuildingResearchDefinition : ScriptableObject, ITreeViewItem, IUnlockableDefinition
{
    [Header("Building Details")]
    public Sprite Icon;
    [SerializeField]
    private BuildingDefinition _buildingDefinition;
    [SerializeField]
    private RoadDefinition _roadDefinition;
    
    [Header("Unlock requirements")] 
    public List<BuildingResearchDefinition> PrerequisiteResearches;
    [SerializeField]
    public List<RensaTro.Items.ResourceRequirement> requirementsForUnlock;

    [Header("Faction Requirements")]
    public bool IsFactionLevelRequired = false;
    public int RequiredFactionLevel = 0;
    public RensaTro.Enums.Faction RequiredFaction;

    [field: SerializeField] public bool Achieved { get; set; }
    [field: SerializeField] public int GoldResearchCost { get; set; }

    /// <summary>
    /// An assigned building definition takes precedence; otherwise the road definition is returned,
    /// which may itself be unassigned.
    /// </summary>
    public IGridTypeDefinition ItemToUnlock => _buildingDefinition ? _buildingDefinition : _roadDefinition;

    public List<ITreeViewItem> GetPrerequisites()
    {
        return PrerequisiteResearches.Select(x => (ITreeViewItem)x).ToList();
    }

    /// <summary>
    /// A null or empty prerequisite list counts as progressable; with prerequisites A achieved and
    /// B not, this returns false.
    /// </summary>
    public bool IsPossibleToProgress()
    {
        return PrerequisiteResearches != null && PrerequisiteResearches.Any()
            ? PrerequisiteResearches.All(x => x.Achieved)
            : true;
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the copy shares the prerequisite and requirement lists with
    /// the source until a field is reassigned.
    /// </summary>
    public object Clone()
    {
        return MemberwiseClone();
    }
}
