/*
 * Producer building whose input buffer is built as (false, 0, 0) and which makes items from the
 * first material of a chosen resource. SetRecipe turns that resource into a material-specific copy
 * of its definition that holds a single recipe. StartItemCreation marks that recipe as in
 * progress. FinishItemCreation builds a new ResourceBase from the recipe's material and the
 * definition's item ids, adds OutputQuantity of it to the output buffer, and records stats. After
 * loading, itemInProgress is forced on.
 */
using RensaTro.Enums;
using RensaTro.Items;
using System.Collections.Generic;
using System.Linq;
using DefaultNamespace;

namespace RensaTro.Buildings
{
    public class Lumberyard : BaseBuilding
    {
        protected override ResourceManager InputBuffer { get; set; } = new(false, 0, 0);
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 20, 4);
        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;

            WindowManager.Instance.SpawnWindow(this, WindowPrefab,
                go => { go?.GetComponent<LumberyardWindow>().Initialize(this); });
        }


        public override long BuildingTypeId { get; set; } = (long)BuildingType.Lumberyard;
        public override void SetRecipe(ResourceBase type)
        {
            // Types without a definition return early and leave the selected recipe unchanged.
            var resourceItemDefinition = ResourceDefinitionManager.Instance.getResourceItemDefinition(type);

            if (resourceItemDefinition == null)
            {
                return;
            }

            // First() throws on an empty MaterialItemTypeIds; any materials after the first are
            // ignored.
            var materialTypeId = type.MaterialItemTypeIds.First();
            SelectedRecipe = resourceItemDefinition.DuplicateForMaterial(materialTypeId, BuildingTypeId);

            // Narrows the copy to the one recipe whose material matches, and First throws if none
            // does. For example, a type with materials [7, 9] keeps only the recipe for material
            // 7.
            SelectedRecipe.InternalPrivateRecipes =
                new List<ResourceRecipe> {
                SelectedRecipe.InternalPrivateRecipes.First(x => x.MaterialItemTypeId == type.MaterialItemTypeIds.First()) };

            // Drops optional requirements left over from the previous recipe.
            RequiredOptionalResources.Clear();

            // Stats hear about the change only once the building is registered.
            if (buildingRegistered)
            {
               ItemStatsManager.Instance.BuildingItemChanged(_id, SelectedRecipe.InternalResource);
            }
            SetSelectedInputs();
        }

        /// <summary>
        /// Consumes no input. It loops over the recipes for this building type, so if several
        /// matched, the last would win; if none match, nothing changes.
        /// </summary>
        protected override void StartItemCreation()
        {
            var recipes = SelectedRecipe.InternalPrivateRecipes.Where(r => r.BuildingTypeId == BuildingTypeId);

            foreach (var newRecipe in recipes)
            {
                CurrentlyCraftingRecipe = newRecipe;
                CurrentlyCraftingResource = SelectedRecipe;
                itemInProgress = true;
                Status = BuildingStatus.INPROGRESS;
                // ProcessingItem is set false on these animators even though crafting has just
                // started.
                DontAnimateIfNotProcessingItem.ForEach(x => { x.SetBool("ProcessingItem", false); });
            }
        }

        protected override void FinishItemCreation()
        {
            // The material comes from the recipe, while the type ids and heat properties come from
            // the definition's resource.
            var newResource = new ResourceBase(
                new List<long> { CurrentlyCraftingRecipe.MaterialItemTypeId },
                CurrentlyCraftingResource.Resource.ItemTypeId,
                CurrentlyCraftingResource.Resource.SpecificItemTypeId,
                CurrentlyCraftingResource.Resource.IsPossibleHeatSource,
                CurrentlyCraftingResource.Resource.ProvidesHeatForTicks
            );

            var newResourceRequirement =
                new ResourceRequirement(newResource, CurrentlyCraftingRecipe.OutputQuantity,false);

            // A refused add only logs a warning; the stats below are still updated with the full
            // count.
            if (!GetOutputBuffer().AddResource(newResourceRequirement))
            {
               UnityEngine.Debug.LogWarning($"unable to add {newResourceRequirement} to output");
            }

            ItemStatsManager.Instance.UpdateItemStat(newResourceRequirement.InnerResource, newResourceRequirement.Count);
            ItemStatsManager.Instance.BuildingItemCreated(_id, newResource, CurrentlyCraftingRecipe.OutputQuantity);

            Cleanup();
            ShowItemFinished(newResource);
            
            // No hook runs while BuildingDefinition is unset.
            BuildingDefinition?.AfterOnFinishItemCreation(_id);
        }

        public override void OnLoad(BaseBuildingSaveData saveData)
        {
            base.OnLoad(saveData);
            // Set after base.OnLoad, so it overrides whatever value the load restored.
            itemInProgress = true;
        }
    }
}
