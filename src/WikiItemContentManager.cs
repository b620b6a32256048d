/*
 * Fills the item page of the in-game wiki: a sorted list of item buttons, and for the selected
 * item its icon, name, description, the buildings that produce or sell it, the buildings that
 * accept it and its material variations. Init loads building and item definitions once and caches
 * them in three fields, then every selection goes through SetDetails, which rebuilds the three
 * button lists. Each rebuild first destroys the previous buttons but keeps the header text objects
 * placed under the same parents.
 */
using System.Collections.Generic;
using System.Linq;
using ModCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using UnityEngine.AddressableAssets;

public class WikiItemContentManager : MonoBehaviour
{
    [Header("Buildings that sell or create this item")]
    [SerializeField] private GameObject buildingSelectionPrefab;
    [SerializeField] private Transform buildingSelectionParent;
    [SerializeField] private GameObject createdInBuildingText;
    [SerializeField] private GameObject availableInBuildingText;
    
    [Header("Buildings that sell or create this item")]
    [SerializeField] private Transform acceptedBuildingSelectionParent;
    [SerializeField] private GameObject acceptedInBuildingText;
    
    [Header("Item Details")]
    [SerializeField] private Image resourceIcon;
    [SerializeField] private TMP_Text resourceName;
    [SerializeField] private TMP_Text resourceDescription;
    
    [Header("All item options")]
    [SerializeField] private GameObject itemSelectionPrefab;
    [SerializeField] private Transform itemSelectionParent;
    
    [Header("MaterialVariations")]
    [SerializeField] private GameObject variationsPanel;
    [SerializeField] private Transform variationsParent;
    [SerializeField] private GameObject variationsPrefab;
    [SerializeField] private GameObject variationsText;

    /// <summary>
    /// Cached after the first Init; the base building list is built from this one, in the same
    /// order.
    /// </summary>
    private IReadOnlyList<IBuildingDefinition> _buildingDefinitions;
    private IReadOnlyList<BaseBuilding> _baseBuildings;
    private IReadOnlyList<ResourceDefinition> _itemDefinitions;

    public void Init(ResourceDefinition itemToSelect = null)
    {
        // Loads only when the cache is null or empty, so later Init calls reuse the same lists and
        // later changes to the mod lists are not reflected.
        if (_buildingDefinitions is null || !_buildingDefinitions.Any())
        {
            // Intersection mode keeps only assets carrying every listed label; WaitForCompletion
            // blocks until loading ends, then mod buildings are appended after the built-in ones.
            _buildingDefinitions = ((IEnumerable<IBuildingDefinition>)Addressables.LoadAssetsAsync<IBuildingDefinition>(new List<string>
            {
                "buildings",
                "so"
            }, a => { }, Addressables.MergeMode.Intersection).WaitForCompletion()).Concat(MonoSingleton<FIModManager>.Instance.ModBuildings).ToList();
            
            _itemDefinitions = ((IEnumerable<ResourceDefinition>)Addressables.LoadAssetsAsync<ResourceDefinition>(new List<string>
                {
                    "resource",
                    "so",
                    "items"
                }, a => { }, Addressables.MergeMode.Intersection)
                .WaitForCompletion()).Concat(MonoSingleton<FIModManager>.Instance.ModItems.Select(ResourceDefinition.FromIResourceDefinition)).ToList();

            // A definition whose game model has a BaseBuilding uses that component; otherwise a
            // ModBaseBuilding is created and initialised from the definition, so each definition
            // maps to one building.
            _baseBuildings = _buildingDefinitions.Select(x =>
            {
                var baseBuilding = x.GetGameModel().GetComponent<BaseBuilding>();
                if (baseBuilding is not null)
                    return baseBuilding;

                var modBaseBuilding = new ModBaseBuilding();
                modBaseBuilding.Init(x, true);
                return modBaseBuilding;
            }).ToList();
        }
        
        // Without a requested item, the first visible item in localised-name order is chosen;
        // ElementAt(0) throws if the filter leaves no items.
        if (itemToSelect is null)
        {
            itemToSelect = WikiResourceDefinitionHelpers.FilterOutItemsToNotShow(_itemDefinitions).OrderBy(x =>
                x.InternalResource.GetResourceKey(null, x.Name, x.IconsForMinimumPrice.FirstOrDefault()?.Sprite).Localised)
                .ElementAt(0);
        }
        
        ShowItemList();
        SetDetails(itemToSelect);
    }
    
    private void ShowItemList()
    {
        CleanItemList();

        // Same filter and ordering as the default pick in Init, so the default item is the top
        // button.
        foreach (var resourceDefinition in
                 WikiResourceDefinitionHelpers.FilterOutItemsToNotShow(_itemDefinitions).OrderBy(x =>
                     x.InternalResource
                         .GetResourceKey(null, x.Name, x.IconsForMinimumPrice.FirstOrDefault()?.Sprite).Localised))
        {
            var itemBtn = Instantiate(itemSelectionPrefab, itemSelectionParent);
            itemBtn.GetComponent<WikiBuildingOption>().Init(resourceDefinition);
            // Each listener captures its own resourceDefinition, since a foreach variable is fresh
            // for every iteration.
            itemBtn.GetComponent<Button>().onClick.AddListener(() => SetDetails(resourceDefinition));
        }
    }

    private void CleanItemList()
    {
        // destroy all building selection buttons we created last time (or when init'ing the first time)
        foreach (Transform child in itemSelectionParent.transform)
        {
            child.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            // Destroy takes effect at the end of the frame, so removing children here does not
            // disturb the loop over the transform.
            Destroy(child.gameObject);
        }
    }
    
    private void SetDetails(ResourceDefinition resourceDefinition)
    {
        var resourceKeys = resourceDefinition.InternalResource
            .GetResourceKey(null, resourceDefinition.Name, resourceDefinition.IconsForMinimumPrice.FirstOrDefault()?.Sprite);
        
        resourceIcon.sprite = resourceKeys.Sprite;
        resourceName.SetText(resourceKeys.Localised);
        // The description is looked up by a translation key made of the resource key plus the
        // suffix _description.
        resourceDescription.SetText((resourceKeys.Key + "_description").Translate());
        
        ShowBuildingsThatOfferThisItem(resourceDefinition);
        ShowBuildingsThatAcceptThisItem(resourceDefinition);
        ShowMaterialsForThisItem(resourceDefinition);
    }

    private void ShowBuildingsThatAcceptThisItem(ResourceDefinition resourceDefinition)
    {
        CleanAcceptedBuildingList();
        
        var related = _baseBuildings.Where(b =>
        {
            // A building with no listed accepted inputs but an input buffer holding at least one
            // stack counts as accepting any item.
            if (!b._acceptedInputs.Any() && b.GetInputBuffer().MaxStacks > 0)
                return true;

            // Combined inputs match on the broad ItemTypeId, all others on SpecificItemTypeId.
            return b.AcceptedInputs.Select(x => x.InnerResource).Any(y => y.Combined 
                ? y.ItemTypeId == resourceDefinition.InternalResource.ItemTypeId 
                : y.SpecificItemTypeId == resourceDefinition.InternalResource.SpecificItemTypeId);
        }).Select(x => _buildingDefinitions.FirstOrDefault(b => b.BuildingTypeId == x.BuildingTypeId)).ToList();
        
        // Matching buildings were mapped back to their definitions by BuildingTypeId; here they
        // are filtered by biome, deduplicated and sorted by localised name.
        foreach (var gridTypeDefinition in related.FilterOutInvalidShipmentBuildingsForCurrentBiome().Distinct().OrderBy(x => x.GetLocalizedName()))
        {
            var channelBtn = Instantiate(buildingSelectionPrefab, acceptedBuildingSelectionParent);
            channelBtn.GetComponent<WikiBuildingRecipe>().Init(gridTypeDefinition);
        }
    }

    private void ShowBuildingsThatOfferThisItem(ResourceDefinition resourceDefinition)
    {
        CleanBuildingList();
        
        // get all buildings that have a recipe for this resource
        var buildingDefinitions = _buildingDefinitions
            .Where(x => resourceDefinition.InternalPrivateRecipes.Any(r => r.BuildingTypeId == x.BuildingTypeId)).ToList();
        
        // get all buildings that generate this item
        // need to check combined aswell, because of composites
        buildingDefinitions.AddRange(_baseBuildings.Where(b =>
            b.itemsThatCanBeGenerated.InnerResources.Select(x => x.InnerResource.InternalResource).Any(y =>
                    y.Combined ? y.ItemTypeId == resourceDefinition.InternalResource.ItemTypeId : y.SpecificItemTypeId == resourceDefinition.InternalResource.SpecificItemTypeId))
            .Select(x =>
                _buildingDefinitions.FirstOrDefault(b =>
                    b.BuildingTypeId == x.BuildingTypeId)));

        // Recipe-based and generator-based matches can repeat a definition, so Distinct runs
        // before the biome filter and sorting.
        foreach (var gridTypeDefinition in buildingDefinitions.Distinct().FilterOutInvalidShipmentBuildingsForCurrentBiome().OrderBy(x => x.GetLocalizedName()))
        {
            var channelBtn = Instantiate(buildingSelectionPrefab, buildingSelectionParent);
            channelBtn.GetComponent<WikiBuildingRecipe>().Init(gridTypeDefinition);
        }

        // The header shows whenever any producing building was found, counted before deduplication
        // and the biome filter.
        createdInBuildingText.SetActive(buildingDefinitions.Any());

        // Moving this header after the produced-in buttons makes the marketplace and shipment
        // buttons added next appear beneath it.
        availableInBuildingText.transform.SetAsLastSibling();
        
        // managers
        var marketPlaceWindow = _baseBuildings.FirstOrDefault(x => x.BuildingTypeId == BuildingType.Marketplace)
            .WindowPrefab.GetComponent<MarketPlaceWindow>();
        // Records whether either source below added a button, which decides whether the
        // availability header shows.
        var added = false;
        // Matches the item by reference against what the marketplace window prefab lists as
        // buyable.
        if (marketPlaceWindow.ItemsThatCanBeBought.Any(x => x.Resource == resourceDefinition))
        {
            var channelBtn = Instantiate(buildingSelectionPrefab, buildingSelectionParent);
            channelBtn.GetComponent<WikiBuildingRecipe>().Init(_buildingDefinitions.FirstOrDefault(x =>
                x.BuildingTypeId == BuildingType.Marketplace));
            
            added = true;
        }
        // Any item that some faction can supply links to the shipment building of the current
        // biome.
        if (MonoSingleton<FactionManager>.Instance.GetAllPossibleItemsForAllFactions().Any(x =>
                x == resourceDefinition))
        {
            var channelBtn = Instantiate(buildingSelectionPrefab, buildingSelectionParent);
            channelBtn.GetComponent<WikiBuildingRecipe>().Init(_buildingDefinitions.FirstOrDefault(x =>
                x.BuildingTypeId == BiomeHelpers.GetShipmentBuildingForCurrentBiome()));
            added = true;
        }

        availableInBuildingText.SetActive(added);
    }

    private void ShowMaterialsForThisItem(ResourceDefinition resourceDefinition)
    {
        CleanVariationsList();

        // The panel is shown only for combined resources, while buttons are still created for
        // every listed material id.
        variationsPanel.SetActive(resourceDefinition.InternalResource.Combined);
        
        // this gets the variations
        foreach (var materialItemTypeId in resourceDefinition.InternalResource.InternalMaterialItemTypeIds)
        {
            var channelBtn = Instantiate(variationsPrefab, variationsParent);

            // Each variation is the resource's item definition duplicated for one material,
            // without its recipe.
            var recipe = MonoSingleton<ResourceDefinitionManager>.Instance
                .getResourceItemDefinition(resourceDefinition.InternalResource)
                .DuplicateForMaterialIgnoreRecipe(materialItemTypeId);
            
            channelBtn.GetComponent<WikiBuildingRecipe>().InitWithMaterial(recipe);
        }
    }

    private void CleanVariationsList()
    {
        foreach (Transform child in variationsParent.transform)
        {
            // The header text shares this parent, so it is skipped and survives every rebuild.
            if (child.gameObject != variationsText)
                Destroy(child.gameObject);
        }
    }

    private void CleanBuildingList()
    {
        foreach (Transform child in buildingSelectionParent.transform)
        {
            // Both header texts are kept; the produced-in and availability buttons are destroyed.
            if (child.gameObject != createdInBuildingText && child.gameObject != availableInBuildingText)
                Destroy(child.gameObject);
        }
    }

    private void CleanAcceptedBuildingList()
    {
        foreach (Transform child in acceptedBuildingSelectionParent.transform)
        {
            if (child.gameObject != acceptedInBuildingText)
                Destroy(child.gameObject);
        }
    }
}
