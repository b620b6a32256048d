/*
 * Manages a row of category tabs for a crafting building's recipe picker. Initialize binds each
 * child ResourceCategory's button. It then selects the category that holds the building's current
 * recipe, or the first category if none does. Selecting a category highlights its border and fills
 * the recipe dropdown with the building's recipes whose inner resource matches one of the
 * category's type pairs. It also reselects the current recipe and shows only the crafting
 * optionals paired with that category.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Items;
using JetBrains.Annotations;
using UnityEngine;

public class ResourceCategories : MonoBehaviour
{

    public Sprite selectedSprite;
    public SelectableRecipeUI recipeUI;
    [System.Serializable]
    public class CategoryCraftingOptionals
    {
        public ResourceCategory category; 
        public CraftingOptionals craftingOptionals;
    }
    /// <summary>
    /// Pairs a category with the optionals panel that is active only while that category is
    /// selected.
    /// </summary>
    [SerializeField] public List<CategoryCraftingOptionals> categoryCraftingOptionalsList;

    private List<ResourceCategory> categories;
    private BaseBuilding station;
    private ResourceCategory _lastCategory;

    public void Initialize(BaseBuilding building, SelectableRecipeUI recipeUI)
    {
        station = building;
        this.recipeUI = recipeUI;
        // Clears the old highlight and the remembered selection, so the selection below is not
        // skipped by SelectCategory's same-category check.
        if (_lastCategory != null)
            _lastCategory.border.overrideSprite = null;
        _lastCategory = null;
        categories = GetComponentsInChildren<ResourceCategory>().ToList();
        categories.ForEach(x =>
        {
            // Removes earlier listeners so that repeated Initialize calls do not stack handlers
            // bound to older buildings.
            x.selectButton.onClick.RemoveAllListeners();
            // The building's selected recipe is read when the button is clicked, not when the
            // listener is bound.
            x.selectButton.onClick.AddListener(() => SelectCategory(x, building.SelectedRecipe?.InternalResource));
        });
        
        //Select the corresponding category for the selected recipe
        if (building.SelectedRecipe != null)
        {
            // A category matches when one of its entries equals both the item type id and the
            // specific type id of the recipe's resource.
            var correctCategory = categories.FirstOrDefault(c => c.resources.Any(r => r.ItemTypeId == building.SelectedRecipe.Resource.ItemTypeId && r.SpecificItemTypeId == building.SelectedRecipe.Resource.SpecificItemTypeId));
            
            if (!(correctCategory is null))
            {
                SelectCategory(correctCategory, building.SelectedRecipe.InternalResource);
                return;
            }
        }
        
        // First throws when there are no child categories.
        SelectCategory(categories.First(), building.SelectedRecipe?.InternalResource);
    }

    private void SelectCategory(ResourceCategory category, [CanBeNull] ResourceBase selectedItem)
    {
        // Clicking the tab that is already selected does nothing.
        if (category is null || _lastCategory == category)
            return;
        
        category.border.overrideSprite = selectedSprite;
        if (_lastCategory != null)
            _lastCategory.border.overrideSprite = null;

        recipeUI.UpdateOptions(station.AvailableRecipes.Where(x => category.resources.Any(y => y.ItemTypeId == x.InnerResource.ItemTypeId && y.SpecificItemTypeId == x.InnerResource.SpecificItemTypeId)).SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList());
        recipeUI.SelectItem(selectedItem);
        _lastCategory = category;
        ToggleCategoryCraftingOptionals(category);
    }

    private void ToggleCategoryCraftingOptionals(ResourceCategory category)
    {
        categoryCraftingOptionalsList.ForEach(cco =>
        {
            // Every entry's optionals object is set, so the panels of all other categories are
            // hidden.
            bool boolean = cco.category == category;
            cco.craftingOptionals.gameObject.SetActive(boolean);
        });

    }
}
