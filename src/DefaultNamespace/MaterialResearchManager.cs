/*
 * Tracks material research for each foundry, keyed by the foundry building's Guid, in
 * MaterialFoundryData records that OnAlloying, OnMaterialChange or StartResearch create on first
 * use. StartResearch matches the given ingredients against the unlockable material definitions,
 * falling back to unknownResearchDefinition when none match, and stores the research with its
 * countdown. Each fueled tick sent to OnTickForFoundryWithFuel counts down until FinishResearch
 * runs. FinishResearch checks the ingredient amounts, rolls a seeded random chance, reports the
 * outcome with a toast and, on a new success, unlocks the material. Records are dropped when a
 * foundry is deleted and pass through the save system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.GridMap.Scripts;
using RensaTro.Items;
using RensaTro.SaveSystem;
using Events;
using UnityEngine;

namespace DefaultNamespace
{
    public class MaterialResearchManager : MonoSingleton<MaterialResearchManager>, ISaveSystemEntity
    {
        /// <summary>
        /// Used for any ingredient list that matches no unlockable definition; research running on
        /// it always ends as MaterialResearchResult.Failure in IsResearchSuccess.
        /// </summary>
        [SerializeField] 
        private MaterialResearchDefinition unknownResearchDefinition;
        
        /// <summary>
        /// Per-foundry research state; entries are removed by OnBuildingDelete under the building's
        /// BaseBuilding._id and rebuilt from save data in OnLoad.
        /// </summary>
        private readonly Dictionary<Guid, MaterialFoundryData> _materialFoundryData =
            new();
        
        private System.Random _random;
        
        private void Start()
        {
            // Seeded from the hash of the game-options seed, or of a fixed string when no seed is
            // set, so the success rolls in IsResearchSuccess depend on that seed.
            _random = new System.Random(MonoSingleton<GameOptionsManager>.Instance.Options.Seed?.GetHashCode() ?? "SELVOVAN".GetHashCode());
            
            EventManager.Instance.BuildingDeleted += OnBuildingDelete;
        }
        
        //
        // Accessors
        //
        
        public bool IsAlloying(Guid foundryId)
        {
            // Every accessor below returns null, false or 0 for a foundry that has no record yet,
            // so callers need no existence check.
            return GetData(foundryId)?.isAlloying ?? false;
        }

        public ResourceRequirement MaterialTwo(Guid foundryId)
        {
            return GetData(foundryId)?.materialTwo;
        }

        public ResourceRequirement MaterialOne(Guid foundryId)
        {
            return GetData(foundryId)?.materialOne;
        }
        
        public int TicksUntilCompletion(Guid foundryId)
        {
            return GetData(foundryId)?.ticksUntilCompletion ?? 0;
        }
        
        public List<ResourceRequirement> CurrentIngredients(Guid foundryId)
        {
            return GetData(foundryId)?.currentIngredients;
        }
        
        public MaterialResearchDefinition CurrentResearch(Guid foundryId)
        {
            return GetData(foundryId)?.currentResearch;
        }
        
        public List<ResourceRequirement> LastIngredients(Guid foundryId)
        {
            return GetData(foundryId)?.lastIngredients;
        }
        
        public MaterialResearchDefinition LastResearch(Guid foundryId)
        {
            return GetData(foundryId)?.lastResearch;
        }
        
        public MaterialResearchResult? ResearchResult(Guid foundryId)
        {
            // Returns the outcome code that IsResearchSuccess last wrote for this foundry, or null
            // when the foundry has no record.
            return GetData(foundryId)?.failure;
        }

        public bool IsCurrentlyResearching(Guid foundryId)
        {
            // True whenever a research definition is assigned to the foundry, including
            // unknownResearchDefinition.
            return CurrentResearch(foundryId) != null;
        }

        private MaterialFoundryData GetData(Guid foundryId)
        {
            // TryGetValue leaves the out value null on a miss, so unknown ids yield null.
            _materialFoundryData.TryGetValue(foundryId, out var materialFoundryData);
            return materialFoundryData;
        }

        private MaterialFoundryData CreateData(Guid foundryId)
        {
            var materialFoundryData = new MaterialFoundryData(foundryId);
            // Dictionary.Add throws on an existing id, which is why every caller checks GetData
            // first.
            _materialFoundryData.Add(foundryId, materialFoundryData);
            
            return materialFoundryData;
        }
        
        public void OnTickForFoundryWithFuel(Guid foundryId)
        {
            var foundryData = GetData(foundryId);
            // Ignores foundries without a record or without a positive countdown, so a finished
            // research is not finished again on later ticks.
            if (foundryData == null || foundryData.ticksUntilCompletion <= 0)
            {
                return;
            }
            
            foundryData.ticksUntilCompletion--;

            // Example: a countdown of 3 needs three fueled ticks, and the third tick calls
            // FinishResearch.
            if (foundryData.ticksUntilCompletion <= 0)
            {
                FinishResearch(foundryId);
            }
        }
        
        //
        // Events
        //

        public void OnAlloying(Guid foundryId, bool value)
        {
            var data = GetData(foundryId);
            if (data == null)
            {
                data = CreateData(foundryId);
            }
            
            data.isAlloying = value;
        }

        public void OnMaterialChange(Guid foundryId, ResourceRequirement materialOne, ResourceRequirement materialTwo)
        {
            var data = GetData(foundryId);
            if (data == null)
            {
                data = CreateData(foundryId);
            }
            
            data.materialOne = materialOne;
            data.materialTwo = materialTwo;
        }
        
        public MaterialResearchDefinition StartResearch(Guid foundryId, List<ResourceRequirement> ingredients)
        {
            var data = GetData(foundryId);
            
            var match = MatchRequirementsToResearchDefinition(ingredients);
            if (data == null)
            {
                data = CreateData(foundryId);
            }
            // A non-matching list still starts a research, on unknownResearchDefinition, but the
            // returned value stays null so the caller can tell that no recipe matched.
            data.AssignResearch(match ?? unknownResearchDefinition, ingredients);

            return match;
        }

        /// <summary>
        /// Expects a research to be assigned, because IsResearchSuccess reads currentResearch
        /// without a null check. The record's FinishResearch runs whatever the outcome.
        /// </summary>
        public void FinishResearch(Guid foundryId)
        {
            var data = GetData(foundryId);
            if (data == null)
            {
                return;
            }

            // Already-achieved research counts as a success once the amounts pass, but it only
            // shows the duplicate toast and unlocks nothing.
            if (IsResearchSuccess(data))
            {
                if (data.currentResearch.Achieved)
                {
                    ToastManager.Instance.ShowToast(ToastType.INFO, LocalisationSystem.GetLocalisedValue("toast_info_material_research_duplicate"), 10f);
                }
                else
                {
                    ToastManager.Instance.ShowToast(ToastType.INFO, LocalisationSystem.GetLocalisedValue("toast_info_material_research_success"), 10f);
                    MonoSingleton<UnlockablesManager>.Instance.UnlockMaterial(data.currentResearch.ItemToUnlock.Name);
                    MonoSingleton<TutorialManager>.Instance.CheckProgress();
                    MonoSingleton<MilestoneManager>.Instance.ProcessMaterialResearchMilestones();
                }
            }
            else
            {
                ToastManager.Instance.ShowToast(ToastType.WARNING, LocalisationSystem.GetLocalisedValue("toast_info_material_research_failed"), 10f);
            }
            
            data.FinishResearch();
        }
        
        /// <summary>
        /// Decides the outcome and, as a side effect, writes the matching code into data.failure.
        /// Ingredients are compared index by index with the definition's materialRequirements, so
        /// their order matters.
        /// </summary>
        private bool IsResearchSuccess(MaterialFoundryData data)
        {
            if (data.currentResearch == unknownResearchDefinition)
            {
                data.failure = MaterialResearchResult.Failure;
                return false;
            }
            
            var materialRequirementsCount = data.currentResearch.materialRequirements.Count;
            // A different number of ingredient kinds fails at once, before any amounts are
            // compared.
            if (data.currentIngredients.Count != materialRequirementsCount)
            {
                data.failure = MaterialResearchResult.Failure;
                return false;
            }

            int extraResources = 0;
            
            // With several materials, each ingredient amount must be a whole multiple of its
            // requirement, and all multiples must be equal. Example: requirements 2 and 3 with
            // ingredients 4 and 6 give multiples 2 and 2, so extraResources is 2. Ingredients 5
            // and 6 fail with FailureAmountFirst because 5 is not a multiple of 2.
            if (materialRequirementsCount > 1)
            {
                var calculationLast = data.currentIngredients.First().Count / data.currentResearch.materialRequirements.First().Count;

                for (int i = 0; i < data.currentResearch.materialRequirements.Count; i++)
                {
                    int researchMaterialAmount = data.currentResearch.materialRequirements[i].Count;
                    int currentIngredientAmount = data.currentIngredients[i].Count;
                    
                    if (currentIngredientAmount % researchMaterialAmount != 0)
                    {
                        data.failure = i == 0 ? MaterialResearchResult.FailureAmountFirst : MaterialResearchResult.FailureAmountSecond;
                        return false;
                    }

                    var calculation = currentIngredientAmount / researchMaterialAmount;
                    if (calculationLast != calculation)
                    {
                        // Example: requirements 2 and 3 with ingredients 4 and 9 give multiples 2
                        // then 3. The earlier multiple is smaller, so the result is
                        // FailureAmountFirst.
                        data.failure = calculationLast < calculation
                            ? MaterialResearchResult.FailureAmountFirst
                            : MaterialResearchResult.FailureAmountSecond;
                        return false;
                    }

                    calculationLast = calculation;
                }

                extraResources = calculationLast;
            }
            // Only one is actually required
            else if (materialRequirementsCount == 1)
            {
                // A single material only needs at least the required amount, and the multiple is
                // floored: requiring 5 and supplying 12 gives extraResources 2.
                var researchMaterialAmount = data.currentResearch.materialRequirements.First().Count;
                var currentIngredientAmount = data.currentIngredients.First().Count;
                if (currentIngredientAmount < researchMaterialAmount)
                {
                    data.failure = MaterialResearchResult.FailureAmountFirst;
                    return false;
                }

                extraResources = currentIngredientAmount /researchMaterialAmount;
            }

            // The roll is drawn whenever the amount checks pass, even for achieved research, so
            // the random sequence advances once per such research.
            var chance = _random.Next(0, 100);
            // The roll runs from 0 to 99 and must exceed a threshold that drops by 10 per
            // multiple, down to a floor of 10. One multiple gives 70, so rolls 71 to 99 (29 of
            // 100) succeed; seven or more give 10 (89 of 100).
            var chanceRequired = Math.Max(10, 80 - (10 * extraResources));
            var hasSuccess = chance > chanceRequired;
            
            // FailureChance is stored even when the roll succeeds or the research is achieved,
            // because FinishResearch decides by the returned bool alone.
            data.failure = MaterialResearchResult.FailureChance;
            
            return data.currentResearch.Achieved || hasSuccess;
        }

        private MaterialResearchDefinition MatchRequirementsToResearchDefinition(List<ResourceRequirement> requirements)
        {
            var definitions = MonoSingleton<UnlockablesManager>.Instance.materialUnlocks;
            // List.Find returns the first matching definition in materialUnlocks order, or null
            // when none matches.
            var match = definitions.Find(definition => definition.MatchesResourceRequirements(requirements));

            return match;
        }

        private void OnBuildingDelete(object sender, BuildingDeletedEventArgs eventArgs)
        {
            // Only MaterialFoundry buildings are handled; the record removed is the one stored
            // under the BaseBuilding._id of the deleted building's scene instance.
            if (eventArgs.GridObject.GridTypeDefinition is BuildingDefinition buildingDefinition &&
                buildingDefinition.BuildingTypeId == RensaTro.Enums.BuildingType.MaterialFoundry)
            {
                var baseBuilding = eventArgs.GridObject.Instance
                    ?.GetComponent<RensaTro.Buildings.BaseBuilding>();

                if (baseBuilding != null)
                {
                    _materialFoundryData.Remove(baseBuilding._id);
                }
            }
        }
        
        //
        // Save System
        //
        
        public object OnSave()
        {
            // Each record becomes a MaterialFoundrySaveData, and the list is returned as an object
            // for the save system to store.
            return _materialFoundryData.Values.Select(data => new MaterialFoundrySaveData(data)).ToList();
        }

        public void OnLoad(SaveData saveData)
        {
            // A save without foundry data leaves the current records unchanged.
            var loadedData = saveData.materialFoundryData;
            if (loadedData == null)
            {
                return;
            }

            // Loaded records are added onto any existing ones; Dictionary.Add throws if a loaded
            // foundry id is already present.
            loadedData
                .Select(data => new MaterialFoundryData(data))
                .ToList()
                .ForEach(data =>
                {
                    _materialFoundryData.Add(data.foundryId, data);
                });
        }
    }
}
