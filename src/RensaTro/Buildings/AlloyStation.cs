/*
 * Combines two chosen input resources into an alloy by matching them against two-ingredient
 * recipes taken from the building's available recipes. Start builds the recipe definitions once,
 * and StartItemCreation later searches their private recipes for this building type. When a recipe
 * matches, the inputs move from InputBuffer to ProgressBuffer and the alloy becomes the crafting
 * target. When none matches, the same inputs are still consumed into the failed-alloy recipe. The
 * chosen inputs and quantities have public setters and are stored through OnSave and OnLoad in
 * AlloyStationSaveData.
 */
using RensaTro.Enums;
using RensaTro.Items;
using ModCore;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RensaTro.Buildings
{
    public class AlloyStation : BaseBuilding
    {
        public override long BuildingTypeId { get; set; } = (long)BuildingType.AlloyStation;
        protected override ResourceManager InputBuffer { get; set; } = new ResourceManager(false, 20, 4);
        protected override ResourceManager ProgressBuffer { get; set; } = new ResourceManager(false, 20, 2);
        protected override ResourceManager HeatSourceBuffer { get; set; } = new ResourceManager(false, 1, 1);
        protected override ResourceManager OutputBuffer { get; set; } = new ResourceManager(false, 20, 4);
        /// <summary>
        /// StartItemCreation takes the first entry here as the default for any input left unset.
        /// </summary>
        public override List<ResourceRequirement> FilteredInputs => AcceptedInputs;

        public ResourceBase Input1 { get; set; }
        public ResourceBase Input2 { get; set; }
        /// <summary>
        /// Quantities must equal a recipe requirement's count exactly to match, because
        /// FillsRequirement compares counts with ==.
        /// </summary>
        public int input1Quantity = 1;
        public int input2Quantity = 1;

        /// <summary>
        /// The definition whose first private recipe is crafted when the chosen inputs fit no
        /// recipe.
        /// </summary>
        [SerializeField]
        private ResourceDefinition failedAlloy;

        /// <summary>
        /// Filled in Start, one entry per available recipe, so StartItemCreation must run after
        /// Start.
        /// </summary>
        private List<ResourceDefinition> recipeDefinitions;

        public override void OnBuildingClicked()
        {
            // A click does nothing while the pause menu is showing or when no window prefab is
            // assigned.
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU)
            {
                return;
            }

            MonoSingleton<WindowManager>.Instance.SpawnWindow(this, WindowPrefab, go => go?.GetComponent<AlloyStationWindow>().Initialize(this));
        }

        private void Start()
        {
            // Each available recipe's definition is looked up and duplicated for the first
            // material id of its inner resource; the copies supply the private recipes searched
            // later.
            recipeDefinitions = AvailableRecipes.Select(x =>
            {
                return MonoSingleton<ResourceDefinitionManager>.Instance
                    .getResourceItemDefinition(x.InnerResource).DuplicateForMaterialIgnoreRecipe(x.InnerResource.MaterialItemTypeIds.First());
            }).ToList();
        }

        public void SetInput1(ResourceBase resource)
        {
            Input1 = resource;
        }

        public void SetInput2(ResourceBase resource)
        {
            Input2 = resource;
        }

        public void SetInput1Quantity(int quantity)
        {
            input1Quantity = quantity;
        }

        public void SetInput2Quantity(int quantity)
        {
            input2Quantity = quantity;
        }

        protected override void StartItemCreation()
        {
            // If neither input is set, both default to the same first accepted input, so the
            // equality check below stops creation.
            if (Input1 == null)
            {
                Input1 = FilteredInputs.First().InnerResource;
            }

            if (Input2 == null)
            {
                Input2 = FilteredInputs.First().InnerResource;
            }

            // Two identical inputs never start creation, and no items move.
            if (Input1 == null || Input2 == null || Input1 == Input2)
            {
                return;
            }

            // Requirements keep input order, e.g. Input1 with quantity 2 and Input2 with quantity
            // 1 give [(Input1, 2), (Input2, 1)].
            List<ResourceRequirement> reqs = new List<ResourceRequirement>() { new ResourceRequirement(Input1, input1Quantity), new ResourceRequirement(Input2, input2Quantity) };

            // Only recipes whose BuildingTypeId equals this building's are searched, and the first
            // recipe that fits is used.
            var allRecipes = recipeDefinitions.SelectMany(x => x.InternalPrivateRecipes).Where(x => x.BuildingTypeId == BuildingTypeId);

            var alloyRecipe = allRecipes
                .FirstOrDefault(r => FitsRecipeDescription(reqs, r));

            if (alloyRecipe != null)
            {
                // The definition whose Recipes contains the matched recipe becomes the selected
                // recipe.
                SetRecipe(recipeDefinitions.First(x => x.Recipes.Contains(alloyRecipe)).InternalResource);
            }

            // The third argument is true only when the selected recipe is craftable and the
            // matched recipe's first requirement has material None; if this move fails, the else
            // branch tries a plain move of the same requirements.
            if (SelectedRecipe != null && alloyRecipe != null &&
                InputBuffer.MoveItemsTo(ProgressBuffer, reqs, SelectedRecipe.Craftable 
                && alloyRecipe.InternalRequirements.FirstOrDefault()?.InnerResource.MaterialItemTypeIds.FirstOrDefault() == (long)MaterialItemType.None))
            {
                CurrentlyCraftingRecipe = alloyRecipe;
                CurrentlyCraftingResource = SelectedRecipe;
                itemInProgress = true;
                Status = BuildingStatus.WORKING;
            }
            else if (InputBuffer.MoveItemsTo(ProgressBuffer, reqs))
            {
                SetRecipe(failedAlloy.InternalResource);
                CurrentlyCraftingRecipe = failedAlloy.InternalPrivateRecipes.First();
                CurrentlyCraftingResource = SelectedRecipe;
                itemInProgress = true;
                Status = BuildingStatus.WORKING;
            }
        }

        /// <summary>
        /// Only recipes with exactly two requirements qualify, and both pairings are tried. Each
        /// side is checked against a copy of the recipe duplicated for that requirement's own first
        /// material id. E.g. reqs [(A, 2), (B, 1)] against recipe [B×1, A×2]: the straight pairing
        /// fails and the swapped pairing returns true.
        /// </summary>
        private bool FitsRecipeDescription(List<ResourceRequirement> reqs, ResourceRecipe r)
        {
            if (r == null || r.Requirements == null || r.Requirements.Count != 2 || reqs.Count != 2)
            {
                return false;
            }

            var first = reqs[0];
            var second = reqs[1];

            if(FillsRequirement(first, r.DuplicateForMaterial(r.InternalRequirements[0].InnerResource.InternalMaterialItemTypeIds.First()).InternalRequirements[0])
                && FillsRequirement(second, r.DuplicateForMaterial(r.InternalRequirements[1].InnerResource.InternalMaterialItemTypeIds.First()).InternalRequirements[1]))
            {
                return true;
            }
            else if (FillsRequirement(first, r.DuplicateForMaterial(r.InternalRequirements[1].InnerResource.InternalMaterialItemTypeIds.First()).InternalRequirements[1])
                && FillsRequirement(second, r.DuplicateForMaterial(r.InternalRequirements[0].InnerResource.InternalMaterialItemTypeIds.First()).InternalRequirements[0]))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Item type, specific type, first material id and count must all match, so (A, 3) does not
        /// fill a requirement of A×2.
        /// </summary>
        private bool FillsRequirement(ResourceRequirement resource, ResourceRequirement requirement)
            => resource.InnerResource != null
            && requirement.InnerResource != null
            && requirement.InnerResource.ItemTypeId == resource.InnerResource.ItemTypeId
            && requirement.InnerResource.SpecificItemTypeId == resource.InnerResource.SpecificItemTypeId
            && requirement.InnerResource.MaterialItemTypeIds.First() == resource.InnerResource.MaterialItemTypeIds.First()
            && requirement.Count == resource.Count;

        /// <summary>
        /// Adds the chosen inputs and quantities to the base save data.
        /// </summary>
        public override BaseBuildingSaveData OnSave()
        {
            var data = base.OnSave();

            data.AlloyStationData = new AlloyStationSaveData(Input1, Input2, input1Quantity, input2Quantity);

            return data;
        }

        /// <summary>
        /// Null save data leaves the building untouched. Data without alloy station data restores
        /// only the base state and keeps the current inputs.
        /// </summary>
        public override void OnLoad(BaseBuildingSaveData saveData)
        {
            if (saveData == null)
            {
                return;
            }
            
            base.OnLoad(saveData);

            if (saveData.AlloyStationData == null)
            {
                return;
            }

            SetInput1Quantity(saveData.AlloyStationData.Input1Quantity);
            SetInput1(saveData.AlloyStationData.Input1);
            SetInput2Quantity(saveData.AlloyStationData.Input2Quantity);
            SetInput2(saveData.AlloyStationData.Input2);
        }
    }

    /// <summary>
    /// Holds the alloy station's chosen inputs and quantities. The parameterless constructor lets a
    /// serializer create an empty instance before filling its properties.
    /// </summary>
    [Serializable]
    public class AlloyStationSaveData
    {
        public ResourceBase Input1 { get; set; }
        public ResourceBase Input2 { get; set; }
        public int Input1Quantity { get; set; }
        public int Input2Quantity { get; set; }
        public AlloyStationSaveData() { }

        public AlloyStationSaveData(ResourceBase input1, ResourceBase input2, int input1Quantity, int input2Quantity)
        {
            Input1 = input1;
            Input2 = input2;
            Input1Quantity = input1Quantity;
            Input2Quantity = input2Quantity;
        }
    }
}
