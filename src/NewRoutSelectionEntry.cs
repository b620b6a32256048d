/*
 * Drives one row of a route editor: a building dropdown, an item-to-carry dropdown, connector
 * arrows and a run status badge. Initialize wires the buttons and dropdown events, and setBuilding
 * then works out which items can be carried. It takes them from what the current building can
 * produce, what the target filters for, or what sits in the current building's output buffer, and
 * rebuilds the item dropdown from them. ItemChanged and ResourceToIndex share one index scheme,
 * with item entries first and wildcard entries after them. A flag remembers whether the player
 * chose no item by hand, so later rebuilds keep that choice.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.Pathfinding;
using RensaTro.Utils;
using ModCore;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NewRoutSelectionEntry : MonoBehaviour
{
    public Image optionalArrow;
    public Image leftSideArrow;
    public Image bottomArrow;
    public Image returnLineExtension1;
    public Image returnLineExtension2;
    public Image returnLineExtension3;
    public Sprite firstArrow;
    public Sprite lastArrow;
    public Sprite topCornerArrow;
    public Sprite bottomCornerArrow;
    public Sprite verticalLine;
    public Sprite returnLineStart;
    public Sprite bottomArrowSprite;
    
    
    public Image statusImage;
    public Sprite successStatusSprite;
    public Sprite failureStatusSprite;
    public LocalizedTextTooltip statusTooltip;
    public TMP_Text routeStepSuccessRuns;
    public TMP_Dropdown buildingDropdown;
    public SelectableDropdownUI itemTransportDropdown;
    public Button selectBuildingOnMapButton;
    public Button removeBuildingFromRouteButton;
    public TMP_Text routeStepIndex;
    
    /// <summary>
    /// Wildcard definitions are appended after the item entries in the item dropdown, so their
    /// dropdown index is offset by the number of available items.
    /// </summary>
    public List<ResourceWildCardDefinition> WildcardItems;
    
    public BaseBuilding Building { get; set; }
    /// <summary>
    /// Kept in the same order as the building dropdown options, so a building's index here is its
    /// dropdown value.
    /// </summary>
    private List<BaseBuilding> AvailableBuildings { get; set; }
    public ResourceBase SelectedResourceToTransport { get; set; }
    
    /// <summary>
    /// Items this step can carry, rebuilt by setBuilding and extended by SetItemToCarry; its count
    /// is the boundary between item and wildcard indices.
    /// </summary>
    private List<ResourceBase> AvailableItems { get; set; } = new List<ResourceBase>();

    /// <summary>
    /// True when the player picked the no-item entry; setBuilding then keeps NoItem instead of
    /// choosing the first available item.
    /// </summary>
    private bool _manuallySelectedNoItem = false;

    /// <summary>
    /// Maps a dropdown index to a resource: indices below AvailableItems.Count pick that item, and
    /// higher ones build a wildcard resource from WildcardItems. With 3 available items, index 4
    /// gives WildcardItems[1].
    /// </summary>
    private void ItemChanged(object sender, int index)
    {
        
        if(index < AvailableItems.Count)
            SelectedResourceToTransport = AvailableItems[index];
        else
        {
            SelectedResourceToTransport = new ResourceBase(new List<long>(), 
                (long)ItemType.None,  WildcardItems[index-AvailableItems.Count].SpecificItemTypeId);
        }

        if (sender != null) //Only update if it is a user selection event, we do not want it to trigger when we set a specific value
        {
            // Any other user pick clears the flag again.
            _manuallySelectedNoItem = SelectedResourceToTransport == ResourceBase.NoItem;
        }
        
    }
    
    private void DeleteRouteEntry()
    {
        Destroy(this.gameObject);
    }

    private void SelectBuildingOnMap()
    {
        MonoSingleton<WorkerDistributor>.Instance.SelectBuildingOnMap(this.gameObject, Building);
        
    }

    /// <summary>
    /// Each call adds the button and dropdown listeners again.
    /// </summary>
    public void Initialize(BaseBuilding current, List<BaseBuilding> options)
    {
        removeBuildingFromRouteButton.onClick.AddListener(DeleteRouteEntry);

        selectBuildingOnMapButton.onClick.AddListener(SelectBuildingOnMap);
        
        // Options are item entries followed by wildcard entries, the order ItemChanged and
        // ResourceToIndex rely on; while AvailableItems is still empty, only wildcards appear.
        var resources = AvailableItems.SelectMany(CreateTMPOptionDataForResourceBase).ToList();
        resources.AddRange(WildcardItems.Select(CreateTMPOptionDataForWildCard));
        
        itemTransportDropdown.SelectionChanged += ItemChanged;
        itemTransportDropdown.Initialize(resources.FirstOrDefault(),resources);
        
        // A null sender leaves the manual no-item flag untouched; with no items yet, index 0
        // resolves to the first wildcard.
        ItemChanged(null, 0);  //Initialize the first item of the dropdown
        
        AvailableBuildings = options;
        // A null building keeps whatever Building already held.
        if (current != null)
        {
            Building = current;
        }
        buildingDropdown.options.Clear();
        // Built from the same list as AvailableBuildings, so SelectBuilding can use list indices
        // as dropdown values.
        buildingDropdown.options.AddRange(options.Select(CreateTMPOptionDataForBuilding));
        // Status and run count stay hidden until UpdateStatusAndRunCount first runs.
        statusImage.gameObject.SetActive(false);
        
        routeStepSuccessRuns.gameObject.SetActive(false);

    }
    
    /// <summary>
    /// index is zero-based and max is compared as the index of the last entry. The first entry gets
    /// the start arrow, the last gets the bottom corner and the three return-line pieces, and all
    /// others a plain vertical line. When index and max are both 0, the first-entry branch wins.
    /// </summary>
    public void UpdateIndexAndArrows(int index, int max)
    {
        routeStepIndex.SetText((index+1).ToString());
        
        if (index == 0)
        {
            optionalArrow.sprite = firstArrow;
            optionalArrow.enabled = true;
            returnLineExtension1.enabled = false;
            returnLineExtension2.enabled = false;
            returnLineExtension3.enabled = false;
            
            leftSideArrow.sprite = topCornerArrow;
            bottomArrow.sprite = bottomArrowSprite;
        }
        else if (index == max)
        {
            optionalArrow.sprite = lastArrow;
            optionalArrow.enabled = false;
            
            returnLineExtension1.enabled = true;
            returnLineExtension2.enabled = true;
            returnLineExtension3.enabled = true;
            
            leftSideArrow.sprite = bottomCornerArrow;
            bottomArrow.sprite = returnLineStart;
        }
        else
        {
            returnLineExtension1.enabled = false;
            returnLineExtension2.enabled = false;
            returnLineExtension3.enabled = false;
            
            optionalArrow.enabled = false;
            leftSideArrow.sprite = verticalLine;
            bottomArrow.sprite = bottomArrowSprite;
        }
    }

    public void UpdateStatusAndRunCount(int amountOfRuns, RouteStep routeStep)
    {
        statusImage.gameObject.SetActive(true);
        // && binds tighter than ||, so success means every counted run succeeded or the latest
        // result was a success. With 5 runs and SuccessCount 5 it succeeds; with SuccessCount 3 it
        // succeeds only if the last result was Success; with 0 runs only the last result counts.
        bool success = amountOfRuns != 0 && routeStep.SuccessCount == amountOfRuns ||  routeStep.LastRouteStepResult == RouteStepResult.Success;
        statusImage.sprite = success ? successStatusSprite : failureStatusSprite;
        statusTooltip.content = routeStep.LastRouteStepResult.GetDescription();

        // The counter is hidden when nothing has run or the step carries no item; otherwise it
        // reads successes over runs, for example 3/5.
        if (amountOfRuns == 0 || routeStep.ItemToCarry.IsSpecificItemType((long)SpecificItemType.NoItem))
        {
            routeStepSuccessRuns.gameObject.SetActive(false);
        }
        else
        {
            routeStepSuccessRuns.gameObject.SetActive(true);
            routeStepSuccessRuns.SetText(string.Format("{0}/{1}", routeStep.SuccessCount, amountOfRuns));
        }
    }

    /// <summary>
    /// When initializing, SetValueWithoutNotify sets the value without firing the dropdown's change
    /// event; otherwise assigning value fires it. IndexOf yields -1 for a building not in
    /// AvailableBuildings.
    /// </summary>
    public void SelectBuilding(BaseBuilding building, bool initializing = false)
    {
        if (initializing)
        {
            buildingDropdown.SetValueWithoutNotify(AvailableBuildings.IndexOf(building));
        }
        else
        {
            buildingDropdown.value = AvailableBuildings.IndexOf(building);
        }
        buildingDropdown.RefreshShownValue(); //A bit excess rendering, but certain avoids bugship -> "This method is very slow, only call it once per rebuild of your dropdown list"
    }

    /// <summary>
    /// Rebuilds the item choices for a step moving from current to target and restores a selection.
    /// A producing building with a filtering target offers only the outputs the filter accepts, and
    /// a producing building alone offers all its outputs. A non-producing building with a filtering
    /// target offers the filter items; otherwise the step offers the contents of the current output
    /// buffer.
    /// </summary>
    public void setBuilding(BaseBuilding current, BaseBuilding target, bool noItem, bool initializing = false)
    {
        Building = current;
        SelectBuilding(current, initializing);   

        bool buildingCanGenerate = current.AvailableRecipes.Any() || current.itemsThatCanBeGenerated.Resources.Any();
        // A filter counts only if at least one of its entries is something other than NoItem.
        bool targetHasFilteredInput = target.FilteredInputs.Any(x => x.InnerResource != ResourceBase.NoItem);

        List<ResourceBase> sourceOptions;
        if (buildingCanGenerate)
        {
            if (targetHasFilteredInput)
            {
                sourceOptions = GetResourcesBetweenRecipeAndFilteredInputs(current, target);
            }
            else
            {
                sourceOptions = GetResourcesFromCurrentRecipes(current);
            }
        }

        else if (targetHasFilteredInput)
        {
            sourceOptions = GetResourcesFromTargetFilteredInputs(target);
        }
        
        
        else
        {
            //Case: Current cannot generate any more and target has no filter input
            //This means we can only move all available resources from the buffer
            sourceOptions = GetResourcesFromCurrentInventory(current);
            
        }

        AvailableItems = sourceOptions;
        // Puts an empty list in place of null before filtering. The filter below drops every id in
        // the inclusive range from NoItem to WildCardAnyValidItem, as well as any item still
        // locked for the player.
        AvailableItems ??= sourceOptions = new List<ResourceBase>();
        //Remove the default and anyitem no item options, we have dedicated dropdown entries in the Unity editor for those.
        //We only add unlocked items for the player
        AvailableItems = AvailableItems.Where(x =>
            ((x.SpecificItemTypeId < (long)SpecificItemType.NoItem) ||
            (x.SpecificItemTypeId > (long)SpecificItemType.WildCardAnyValidItem)) && 
            (!x.HasToBeUnlocked || MonoSingleton<UnlockablesManager>.Instance.HasUnlockedItemBlueprint(x.GetResourceKey().Key))).ToList();
        
        UpdateDropdownWithAvailableItems();

        
        

        // An explicit no-item request or an earlier manual no-item pick wins over any available
        // item.
        if (noItem || _manuallySelectedNoItem)
        {
            SelectedResourceToTransport = ResourceBase.NoItem;
        }
        else
        {

            // A previous selection survives the rebuild only if it is still among the filtered
            // items; otherwise the first item is taken, or NoItem when the list is empty.
            if (SelectedResourceToTransport == null || !AvailableItems.Contains(SelectedResourceToTransport))
            {
                SelectedResourceToTransport = AvailableItems.FirstOrDefault() ?? ResourceBase.NoItem;
            }
            
        }

        itemTransportDropdown.SelectItemWithoutNotify(ResourceToIndex(SelectedResourceToTransport));

    }

    /// <summary>
    /// Rebuilds the item options in the same item-then-wildcard order as Initialize; selecting an
    /// entry is left to the caller.
    /// </summary>
    private void UpdateDropdownWithAvailableItems()
    {
        AvailableItems ??= new List<ResourceBase>();
        
        var resources = AvailableItems.SelectMany(CreateTMPOptionDataForResourceBase).ToList();
        resources.AddRange(WildcardItems.Select(CreateTMPOptionDataForWildCard));
        
        itemTransportDropdown.UpdateOptions(resources);
        buildingDropdown.RefreshShownValue(); //A bit excess rendering, but certain avoids bugship -> "This method is very slow, only call it once per rebuild of your dropdown list"
            
    }

    /// <summary>
    /// Reverses ItemChanged's mapping: null gives 0 and a resource found in AvailableItems gives
    /// its list index. Anything else gives AvailableItems.Count plus the position of the wildcard
    /// with the same SpecificItemTypeId; with 4 items and a matching wildcard at position 2, the
    /// result is 6.
    /// </summary>
    private int ResourceToIndex(ResourceBase resource)
    {
        if (resource == null)
            return 0; //Special NoItem case
        
        var match = AvailableItems.FirstOrDefault(x => x == resource);
        if (match == null)
            return AvailableItems.Count + WildcardItems.IndexOf(WildcardItems.FirstOrDefault(x => x.SpecificItemTypeId == resource.SpecificItemTypeId));
        else
            return AvailableItems.IndexOf(match);
    }


    /// <summary>
    /// Restores a saved selection. A resource outside the special id range that is missing from the
    /// derived items is put at the front so it can still be shown, and the manual no-item flag
    /// follows whether the saved item is NoItem.
    /// </summary>
    public void SetItemToCarry(ResourceBase itemToCarry)
    {
        //This may happen on loading (or adding properties later) of an old save without the data for selected resource to transport.
        if(!AvailableItems.Contains(itemToCarry) && 
           (
            (itemToCarry.SpecificItemTypeId < (long) SpecificItemType.NoItem) ||
            (itemToCarry.SpecificItemTypeId > (long) SpecificItemType.WildCardAnyValidItem)))
        {
            AvailableItems.Insert(0, itemToCarry);
        }
        
        _manuallySelectedNoItem = itemToCarry == ResourceBase.NoItem;
        
        UpdateDropdownWithAvailableItems();
        itemTransportDropdown.SelectItemWithoutNotify(ResourceToIndex(itemToCarry));
        
        SelectedResourceToTransport = itemToCarry; //Is not needed since it will be saved and correct on the next tick, but
        //adding this here speeds things up by 1 tick and also reduces complexity of things
    }
    
    /// <summary>
    /// Expands one resource into one dropdown entry per variant returned by
    /// DuplicateForAllMaterialsIgnoringFilters. Each entry is labelled with the localised name and
    /// sprite of the key for the variant's first material id, and is paired with that variant.
    /// </summary>
    private static List<(TMP_Dropdown.OptionData, ResourceBase)> CreateTMPOptionDataForResourceBase(ResourceBase resourceBase)
    {
        return resourceBase.DuplicateForAllMaterialsIgnoringFilters()
            .Select(resourceForMaterial => new
            {
                resourceForMaterial,
                resourceKey =
                    resourceForMaterial.GetResourceKey(resourceForMaterial.MaterialItemTypeIds.FirstOrDefault())
            }).Select(a => (new TMP_Dropdown.OptionData(a.resourceKey.Localised, a.resourceKey.Sprite),
                a.resourceForMaterial)).ToList();
    }
    
    /// <summary>
    /// Builds a wildcard resource with no materials, ItemType.None and the wildcard's specific id;
    /// its label is looked up under lbl_game_wildcards_ plus the lowercased name IdTranslator gives
    /// for that id.
    /// </summary>
    private static (TMP_Dropdown.OptionData, ResourceBase) CreateTMPOptionDataForWildCard(ResourceWildCardDefinition wildCardDefinition)
    {
        var wildCardResource = new ResourceBase(new List<long>(), (long)ItemType.None, wildCardDefinition.SpecificItemTypeId );
        return (new TMP_Dropdown.OptionData(LocalisationSystem.GetLocalisedValue("lbl_game_wildcards_"+MonoSingleton<IdTranslator>.Instance.GetNameForId(wildCardDefinition.SpecificItemTypeId).ToLower()), wildCardDefinition.Icon), wildCardResource);
    }
    
    private static TMP_Dropdown.OptionData CreateTMPOptionDataForBuilding(BaseBuilding building) 
    { 
        return new TMP_Dropdown.OptionData(building.Name);
    }

    /// <summary>
    /// Locks the building choice: the dropdown stops taking input, and the map-select and remove
    /// buttons are hidden.
    /// </summary>
    internal void DisableBuilding()
    {
        buildingDropdown.interactable = false;
        selectBuildingOnMapButton.gameObject.SetActive(false);
        removeBuildingFromRouteButton.gameObject.SetActive(false);
    }
    
    
    /// <summary>
    /// Takes the generated items when the building GeneratesItems, otherwise its recipe outputs,
    /// and keeps those that some target filter entry accepts. An entry accepts an equal resource,
    /// or a material-less output when the entry has a material and the same item and specific ids;
    /// Distinct drops repeats.
    /// </summary>
    private List<ResourceBase> GetResourcesBetweenRecipeAndFilteredInputs(BaseBuilding current, BaseBuilding target)
    {
        return (
            current.GeneratesItems ?
                current.itemsThatCanBeGenerated.InnerResources.Select(r => r.InnerResource.InternalResource) :
                current.AvailableRecipes.Select(r => r.InnerResource)
            ).Where(res =>
                target.FilteredInputs.Any(r =>
                    r.InnerResource == res || 
                    res.MaterialItemTypeIds.FirstOrDefault() == (long)MaterialItemType.None && 
                    r.InnerResource.MaterialItemTypeIds.FirstOrDefault() != (long)MaterialItemType.None &&
                    r.InnerResource.ItemTypeId == res.ItemTypeId &&
                    r.InnerResource.SpecificItemTypeId == res.SpecificItemTypeId)).Distinct().ToList();
    }

    /// <summary>
    /// Same source choice as the method above, without any filtering.
    /// </summary>
    private List<ResourceBase> GetResourcesFromCurrentRecipes(BaseBuilding current)
    {
        return current.GeneratesItems ? 
            current.itemsThatCanBeGenerated.InnerResources.Select(r => r.InnerResource.InternalResource).ToList() :
            current.AvailableRecipes.Select(r => r.InnerResource).ToList();
    }

    private List<ResourceBase> GetResourcesFromTargetFilteredInputs(BaseBuilding target)
    {
        return target.FilteredInputs.Select(r => r.InnerResource).ToList();
    }
    
    /// <summary>
    /// Lists the resources present in the output buffer, with repeats removed by Distinct.
    /// </summary>
    private List<ResourceBase> GetResourcesFromCurrentInventory(BaseBuilding current)
    {
        return current.GetOutputBuffer().GetAsList().Select(x => x.InnerResource).Distinct().ToList();
    }
}
