/*
 * Tracks which buildings, item blueprints, materials and marriages are unlocked as name sets, and
 * keeps definitions loaded from Addressables in step with those sets. Init loads each definition
 * group by label intersection and clones it. Callbacks then relink building prerequisites to the
 * clones, filter the blueprints and auto-unlock materials that need no research. Unlock methods
 * add a name once, mark the matching definition and raise an event, and blueprint unlocks also
 * unlock their recipe components. OnSave writes out the name sets, while OnLoad re-runs Init and
 * replays every saved name through the unlock methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.SaveSystem;
using RensaTro.Utils;
using DefaultNamespace;
using Marriage;
using Newtonsoft.Json;
using Research;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class UnlockablesManager : MonoSingleton<UnlockablesManager>, ISaveSystemEntity
{
    /// <summary>
    /// After Init, holds only the resources whose InternalResource must be unlocked.
    /// </summary>
    public List<ResourceDefinition> itemBlueprints;

    public List<BuildingResearchDefinition> buildingUnlocks;
    public List<MaterialResearchDefinition> materialUnlocks;
    public List<MarriageCandidateDefinition> marriageCandidates;

    /// <summary>
    /// ArchitectAtelier and the "None" material start unlocked. Neither Init nor OnLoad clears
    /// these sets, so names already present remain after a load.
    /// </summary>
    private readonly HashSet<string> _unlockedBuildings = new() { "ArchitectAtelier" };
    private readonly HashSet<string> _unlockedItems = new();
    private readonly HashSet<string> _unlockedMaterials = new() { "None" };
    private readonly HashSet<string> _unlockedMarriages = new();

    /// <summary>
    /// Raised once per newly added name with empty args, so handlers must query the manager to
    /// learn what changed.
    /// </summary>
    public EventHandler newGridItemUnlocked;
    public EventHandler newItemUnlocked;
    public EventHandler newMaterialUnlocked;
    public EventHandler newMarriageUnlocked;

    private void Start()
    {
        Init();
    }

    public void Init()
    {
        // The out parameter writes straight into the field, so each callback already sees its
        // freshly loaded list.
        InitDefinitions(out buildingUnlocks, new List<string> { "research", "grid" },
            InitBuildingResearchCallback);
        InitDefinitions(out itemBlueprints, new List<string> { "items", "so", "resource" },
            InitItemBlueprintResearchCallback);
        InitDefinitions(out materialUnlocks, new List<string> { "research", "material" },
            InitMaterialResearchCallback);
        // Marriage candidates have no callback, so none is marked married until UnlockMarriage
        // runs.
        InitDefinitions(out marriageCandidates, new List<string> { "marriage" });
    }

    private void InitDefinitions<T>(out List<T> results, IEnumerable<string> keys, Action callback = null)
        where T : IUnlockableDefinition
    {
        // Intersection keeps only assets carrying every listed key; the per-asset callback does
        // nothing, and WaitForCompletion blocks until loading ends.
        var enumerables =
            Addressables.LoadAssetsAsync<T>(keys, _ => { }, Addressables.MergeMode.Intersection).WaitForCompletion();

        results = enumerables != null
            ? enumerables.Select(x => (T)x.Clone()).ToList()
            : new List<T>();

        callback?.Invoke();
    }

    private void InitBuildingResearchCallback()
    {
        buildingUnlocks.ForEach(x =>
        {
            // Replaces each node's prerequisites with the clones in buildingUnlocks that unlock an
            // equal item. A prerequisite asset unlocking road R becomes the clone whose
            // ItemToUnlock is R; unmatched ones are dropped, and the order follows
            // buildingUnlocks.
            x.PrerequisiteResearches = buildingUnlocks.Where(y => x.PrerequisiteResearches
                    .Select(z => z.ItemToUnlock)
                    .Contains(y.ItemToUnlock))
                .ToList();

            // Nodes are processed in list order, so a prerequisite not yet reached still holds the
            // Achieved value copied from its asset.
            x.Achieved = x.IsPossibleToProgress() && HasUnlockedBuilding(x.ItemToUnlock.Name);
        });
    }

    private void InitItemBlueprintResearchCallback()
    {
        itemBlueprints = itemBlueprints.Where(x => x.InternalResource.HasToBeUnlocked).ToList();
    }

    private void InitMaterialResearchCallback()
    {
        InitDefinitions(out List<ResourceMaterialDefinition> results, new List<string> { "items", "so", "material" });
        // Loads the material resource definitions separately and unlocks each one that needs no
        // research, by its IdTranslator name; each new name raises newMaterialUnlocked and bumps
        // the materials_researched stat.
        foreach (var material in results
                     .Where(material => material.HasToBeUnlocked == false))
            UnlockMaterial(IdTranslator.Instance.GetNameForId(material.MaterialItemTypeId));
    }

    public bool HasUnlockedBuilding(string buildingName)
    {
        return _unlockedBuildings.Contains(buildingName);
    }

    public bool HasUnlockedItemBlueprint(string itemName)
    {
        return _unlockedItems.Contains(itemName);
    }

    public bool HasUnlockedMaterial(string materialName)
    {
        return _unlockedMaterials.Contains(materialName);
    }

    public bool HasUnlockedMarriage(string marriageName)
    {
        return _unlockedMarriages.Contains(marriageName);
    }

    public void UnlockGridItem(string building)
    {
        if (HasUnlockedBuilding(building))
            return;

        _unlockedBuildings.Add(building);

        // First throws if no research unlocks this name, and by then the name is already in the
        // set.
        buildingUnlocks.First(x => x.ItemToUnlock.Name == building).Achieved = true;
        newGridItemUnlocked?.Invoke(this, EventArgs.Empty);
    }

    public void UnlockItemBlueprint(string itemName, bool recursive = false)
    {
        if (HasUnlockedItemBlueprint(itemName))
            return;

        // Blueprints are matched by resource key; an unknown item or one not needing unlock
        // returns without being recorded.
        var itemResearch = itemBlueprints.FirstOrDefault(x => x.InternalResource.GetResourceKey().Key == itemName);
        if (itemResearch == null || itemResearch.InternalResource.HasToBeUnlocked == false)
            return;

        // The name is added before recursing, so a recipe cycle stops at the
        // HasUnlockedItemBlueprint check.
        _unlockedItems.Add(itemName);
        if (itemResearch.Recipes != null && itemResearch.Recipes.Any())
        {
            var components = new List<string>();
            itemResearch.Recipes.ForEach(recipe =>
            {
                // Non-ResourceDefinition requirements and optionals contribute an empty name
                // instead of a key.
                components.AddRange(recipe.Requirements.Select(x =>
                    x.Resource is ResourceDefinition resourceDefinition
                        ? resourceDefinition.InternalResource.GetResourceKey().Key
                        : ""));
                components.AddRange(recipe.Optionals.Select(x =>
                    x.Resource is ResourceDefinition resourceDefinition
                        ? resourceDefinition.InternalResource.GetResourceKey().Key
                        : ""));
            });
            // Unlocking X whose recipe needs Y and Z also unlocks Y, Z and their components; each
            // component is attempted even if it appears in several recipes.
            components.ForEach(componentName =>
            {
                UnlockItemBlueprint(componentName, true);
            });
        }

        // Recursive calls skip the event, so one top-level unlock raises newItemUnlocked once.
        if (recursive)
            return;

        newItemUnlocked?.Invoke(this, EventArgs.Empty);
    }

    public void UnlockMaterial(string materialName)
    {
        if (HasUnlockedMaterial(materialName))
            return;

        _unlockedMaterials.Add(materialName);

        var materialResearchDefinition = materialUnlocks.FirstOrDefault(x => x.ItemToUnlock.Name == materialName);
        if (materialResearchDefinition != null)
        {
            materialResearchDefinition.Achieved = true;
        }

        newMaterialUnlocked?.Invoke(this, EventArgs.Empty);
        // Counts every newly added material, including those auto-unlocked during Init.
        MonoSingleton<ItemStatsManager>.Instance.UpdateCustomStat("materials_researched", 1);
    }

    public void UnlockMarriage(string marriageName)
    {
        if (HasUnlockedMarriage(marriageName))
            return;

        _unlockedMarriages.Add(marriageName);

        var marriageResearchDefinition =
            marriageCandidates.FirstOrDefault(x => x.candidateName == marriageName);
        if (marriageResearchDefinition != null)
        {
            marriageResearchDefinition.Married = true;
        }

        newMarriageUnlocked?.Invoke(this, EventArgs.Empty);
    }

    public BuildingResearchDefinition GetRootItem()
    {
        // Returns the first node with no prerequisites in list order, and throws if there is none.
        return buildingUnlocks.First(x => x.PrerequisiteResearches.Count == 0);
    }

    public int UnlockedBuildingsCount()
    {
        // The sets already hold distinct names, so Distinct leaves the count unchanged.
        return _unlockedBuildings.Distinct().Count();
    }

    public int UnlockedMaterialsCount()
    {
        return _unlockedMaterials.Distinct().Count();
    }

    public ResourceDefinition GetItemBlueprint(string itemName)
    {
        // Matches by asset Name, whereas UnlockItemBlueprint matches by resource key.
        return itemName == null ? null : itemBlueprints.FirstOrDefault(x => x.Name == itemName);
    }

    public MaterialResearchDefinition GetMaterial(string materialName)
    {
        return materialName == null
            ? null
            : materialUnlocks.FirstOrDefault(x => x.ItemToUnlock.Name == materialName);
    }

    public MarriageCandidateDefinition GetMarriageCandidate(string candidateName)
    {
        return marriageCandidates.FirstOrDefault(x => x.candidateName == candidateName);
    }

    public List<MarriageCandidateDefinition> GetMarriageCandidates(Faction faction)
    {
        return marriageCandidates.FindAll(x => x.faction == faction);
    }

    public object OnSave()
    {
        // The lists are new copies, so later unlocks don't change saved data.
        return new UnlockablesSaveData(
            _unlockedBuildings.ToList(),
            _unlockedItems.ToList(),
            _unlockedMaterials.ToList(),
            _unlockedMarriages.ToList()
        );
    }

    public void OnLoad(SaveData saveData)
    {
        // Definitions are reloaded before replay so the unlock methods mark the fresh clones.
        Init();
        // Null lists are skipped and duplicates removed; each replayed name that is new to the set
        // raises its unlock event.
        saveData.unlockablesSaveData.unlockedBuildings?.Distinct().ToList().ForEach(UnlockGridItem);
        saveData.unlockablesSaveData.unlockedItems?.Distinct().ToList().ForEach(x =>
        {
            UnlockItemBlueprint(x);
        });
        saveData.unlockablesSaveData.unlockedMaterials?.Distinct().ToList().ForEach(UnlockMaterial);
        saveData.unlockablesSaveData.unlockedMarriages?.Distinct().ToList().ForEach(UnlockMarriage);
    }
}

/// <summary>
/// Holds the four lists of unlocked names for saving; the empty constructor allows creating it
/// without arguments.
/// </summary>
public class UnlockablesSaveData
{
    public List<string> unlockedBuildings;
    public List<string> unlockedItems;
    public List<string> unlockedMaterials;
    public List<string> unlockedMarriages;

    public UnlockablesSaveData()
    {
    }

    public UnlockablesSaveData(
        List<string> unlockedBuildings,
        List<string> unlockedItems,
        List<string> unlockedMaterials,
        List<string> unlockedMarriages)
    {
        this.unlockedBuildings = unlockedBuildings;
        this.unlockedItems = unlockedItems;
        this.unlockedMaterials = unlockedMaterials;
        this.unlockedMarriages = unlockedMarriages;
    }
}
