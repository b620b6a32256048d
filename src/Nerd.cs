/*
 * Requirement met only when every material research and every building research loaded from
 * Addressables has its item unlocked in UnlockablesManager. Both lists are loaded synchronously
 * again on every call.
 */
using System.Collections.Generic;
using System.Linq;
using DefaultNamespace;
using ModCore;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

public class Nerd : IEfficiencyMilestoneRequirement {
    public bool HasAllRequirements() {
        IList<MaterialResearchDefinition> materialResearches = Addressables
            .LoadAssetsAsync<MaterialResearchDefinition>(new List<string> { "research", "material" }, a => { })
            .WaitForCompletion();
        IList<BuildingResearchDefinition> buildingResearches = Addressables
            .LoadAssetsAsync<BuildingResearchDefinition>(new List<string> { "research", "grid" }, a => { })
            .WaitForCompletion();

        // All returns true for an empty list, so a missing research group never blocks the
        // requirement.
        return materialResearches.All(x => MonoSingleton<UnlockablesManager>.Instance.HasUnlockedMaterial(x.ItemToUnlock.Name)) &&
            buildingResearches.All(x => MonoSingleton<UnlockablesManager>.Instance.HasUnlockedBuilding(x.ItemToUnlock.Name));
    }

    public (int, int) GetProgress() {
        IList<MaterialResearchDefinition> materialResearches = Addressables
            .LoadAssetsAsync<MaterialResearchDefinition>(new List<string> { "research", "material" }, a => { })
            .WaitForCompletion();
        IList<BuildingResearchDefinition> buildingResearches = Addressables
            .LoadAssetsAsync<BuildingResearchDefinition>(new List<string> { "research", "grid" }, a => { })
            .WaitForCompletion();
        // Counts the unlocked entries of both lists against the combined total. For example, 3 of
        // 5 material and 2 of 4 building researches unlocked gives (5, 9).
        return (materialResearches.Count(x => MonoSingleton<UnlockablesManager>.Instance.HasUnlockedMaterial(x.ItemToUnlock.Name))
            + buildingResearches.Count(x => MonoSingleton<UnlockablesManager>.Instance.HasUnlockedBuilding(x.ItemToUnlock.Name)),
            buildingResearches.Count + materialResearches.Count);
    }
}
