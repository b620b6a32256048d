/*
 * Drives the building tab of the wiki. On the first call, Init loads building and item definitions
 * through Addressables, adds the ones supplied by FIModManager, and pairs each definition with a
 * runtime BaseBuilding. It then fills a name-sorted selection list whose buttons call SetDetails.
 * SetDetails fills the header and rebuilds the craftable, buyable and accepted item rows from the
 * three cached lists. Init must run before SetDetails, because only Init fills those caches.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using ModCore;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using BaseBuilding = RensaTro.Buildings.BaseBuilding;

public class WikiBuildingContentManager : MonoBehaviour
{
    [Header("Building selection")]
    [SerializeField] private GameObject buildingSelectionPrefab;

    [SerializeField] private Transform buildingSelectionParent;

    [Header("Building Details")]
    [SerializeField] private Image buildingIcon;

    [SerializeField] private TMP_Text buildingName;
    [SerializeField] private TMP_Text buildingDescription;
    [SerializeField] private GameObject heatSourceRequired;
    [SerializeField] private GameObject placeableOnRoad;
    [SerializeField] private GameObject connectableDecor;
    [SerializeField] private GameObject price;
    [SerializeField] private GameObject workersRequired;

    [Header("Item recipes")]
    [SerializeField] private GameObject itemSelectionPrefab;

    [SerializeField] private GameObject craftableText;
    [SerializeField] private GameObject buyableText;
    [SerializeField] private Transform itemSelectionParent;

    [Header("Accepted items")] 
    [SerializeField] private Transform acceptedItemSelectionParent;
    [SerializeField] private GameObject acceptedItemsText;

    /// <summary>
    /// Cached building definitions: the asset-loaded ones, filtered for the current biome, followed
    /// by mod buildings.
    /// </summary>
    private List<IBuildingDefinition> _buildingDefinitions;
    /// <summary>
    /// Cached item definitions: asset items followed by mod items converted to ResourceDefinition.
    /// </summary>
    private IList<ResourceDefinition> _itemDefinitions;
    /// <summary>
    /// One BaseBuilding per entry of _buildingDefinitions, in the same order; looked up by
    /// BuildingTypeId when building the item lists.
    /// </summary>
    private List<BaseBuilding> _baseBuildings;

    public void Init(IBuildingDefinition buildingToSelect = null)
    {
        // The caches load only while empty, so later Init calls reuse them and only rebuild the
        // list and details.
        if (_buildingDefinitions == null || !_buildingDefinitions.Any())
        {
            // MergeMode.Union returns assets carrying either label, and WaitForCompletion blocks
            // until loading finishes.
            _buildingDefinitions = BiomeHelpers.FilterOutInvalidShipmentBuildingsForCurrentBiome(Addressables
                    .LoadAssetsAsync<IBuildingDefinition>(
                        new List<string>
                        {
                            "buildings", "so"
                        }, x => { }, Addressables.MergeMode.Union)
                    .WaitForCompletion()).Concat(MonoSingleton<FIModManager>.Instance.ModBuildings)
                .ToList();

            _itemDefinitions = Addressables.LoadAssetsAsync<ResourceDefinition>(
                new List<string>
                {
                    "resource", "so", "items"
                }, x => { }, Addressables.MergeMode.Union).WaitForCompletion().Concat(MonoSingleton<FIModManager>
                .Instance.ModItems.Select(ResourceDefinition.FromIResourceDefinition)).ToList();

            // Uses the BaseBuilding component on the definition's game model when present;
            // otherwise a ModBaseBuilding is created and initialised from the definition.
            _baseBuildings = _buildingDefinitions.Select(x =>
            {
                var realBuilding = x.GetGameModel().GetComponent<BaseBuilding>();
                if (realBuilding != null)
                    return realBuilding;

                ModBaseBuilding building = new ModBaseBuilding();
                building.Init(x, true);
                return building;
            }).ToList();
        }

        if (buildingToSelect == null)
        {
            // The default is the first building by localized name, which is also the top entry of
            // the list; ElementAt(0) throws if no definitions were found.
            buildingToSelect = _buildingDefinitions.OrderBy(x => x.GetLocalizedName()).ElementAt(0);
        }

        ShowBuildingList();
        SetDetails(buildingToSelect);
    }

    private void ShowBuildingList()
    {
        CleanBuildingList();

        // Each button's lambda captures its own iteration variable, so a click opens the building
        // of that row.
        foreach (var buildingDefinition in _buildingDefinitions.OrderBy(x => x.GetLocalizedName()))
        {
            var selectionPrefab = Instantiate(buildingSelectionPrefab, buildingSelectionParent);
            selectionPrefab.GetComponent<WikiBuildingOption>().Init(buildingDefinition);
            selectionPrefab.GetComponent<Button>().onClick
                .AddListener(() => { SetDetails(buildingDefinition); });
        }
    }

    private void CleanBuildingList()
    {
        foreach (Transform childTransform in buildingSelectionParent.transform)
        {
            // Listeners are removed before Destroy because destruction is deferred until the end
            // of the frame.
            childTransform.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            Destroy(childTransform.gameObject);
        }
    }

    /// <summary>
    /// Public so list buttons and other wiki code can switch the shown building; fills the header,
    /// then rebuilds both item sections.
    /// </summary>
    public void SetDetails(IBuildingDefinition buildingDefinition)
    {
        buildingIcon.sprite = buildingDefinition.GetSprite();
        buildingName.SetText(buildingDefinition.GetLocalizedName());
        buildingDescription.SetText(buildingDefinition.GetLocalizedDescription());
        
        placeableOnRoad.SetActive(buildingDefinition.PlaceableOnRoad);
        price.SetActive(buildingDefinition.ShowInBuildingBar);
        // The inactive-inclusive lookup finds the price label even while the price object is
        // hidden, so the text is always kept current.
        price.GetComponentInChildren<TMP_Text>(true).SetText(buildingDefinition.GoldCost.ToString());
        
        // This lookup skips inactive children, and the workers object is never toggled here.
        workersRequired.GetComponentInChildren<TMP_Text>().SetText(buildingDefinition.WorkersRequired.ToString());
        connectableDecor.SetActive(buildingDefinition.IsConnectableDecor);
        heatSourceRequired.SetActive(buildingDefinition.HeatSourceRequired);

        ShowAvailableRecipesForBuilding(buildingDefinition);
        ShowAcceptedItemsForBuilding(buildingDefinition);
    }

    private void ShowAvailableRecipesForBuilding(IBuildingDefinition buildingDefinition)
    {
        CleanItemList();

        // Craftable items come from two sources: items whose private recipes name this building
        // type, and the items the matching BaseBuilding can generate.
        var craftableItems = _itemDefinitions.Where(x =>
            x.InternalPrivateRecipes.Any(r => r.BuildingTypeId == buildingDefinition.BuildingTypeId)).ToList();
        // Decor prefabs share the Decor type, while each decor definition keeps its own id.
        craftableItems.AddRange(_baseBuildings.FirstOrDefault(x => x.BuildingTypeId ==
                (buildingDefinition.IsDecor ? (long)BuildingType.Decor : buildingDefinition.BuildingTypeId))
            .itemsThatCanBeGenerated.InnerResources.Select(x => x.InnerResource));


        // Distinct drops items that appear in both sources.
        foreach (var resourceDefinition in craftableItems.FilterOutItemsToNotShow().Distinct())
        {
            var option = Instantiate(itemSelectionPrefab, itemSelectionParent);
            option.GetComponent<WikiBuildingRecipe>().Init(resourceDefinition);
        }

        craftableText.SetActive(craftableItems.Any());

        var buyableItems = new List<ResourceDefinition>();

        // Marketplace offers come from the ItemsThatCanBeBought list on the marketplace building's
        // window prefab.
        if (buildingDefinition.BuildingTypeId == BuildingType.Marketplace)
        {
            buyableItems.AddRange(_baseBuildings.First(x => x.BuildingTypeId == BuildingType.Marketplace).WindowPrefab
                .GetComponent<MarketPlaceWindow>().ItemsThatCanBeBought.Select(x => x.Resource));
        }

        // Harbor, Bazaar and Gondola list every item any faction can supply.
        if (buildingDefinition.BuildingTypeId == BuildingType.Harbor ||
            buildingDefinition.BuildingTypeId == BuildingType.Bazaar ||
            buildingDefinition.BuildingTypeId == BuildingType.Gondola)
        {
            buyableItems.AddRange(MonoSingleton<FactionManager>.Instance.GetAllPossibleItemsForAllFactions());
        }

        buyableText.SetActive(buyableItems.Any());
        // Sorting by translated name happens before Distinct, which keeps first occurrences, so
        // the rows stay in alphabetical order. Buyable rows follow the craftable rows under the
        // same parent.
        foreach (var resourceDefinition in buyableItems.FilterOutItemsToNotShow().OrderBy(x =>
                     x.Name.Translate(x.Name)).Distinct())
        {
            var option = Instantiate(itemSelectionPrefab, itemSelectionParent);
            option.GetComponent<WikiBuildingRecipe>().Init(resourceDefinition);
        }
    }
    
    private void ShowAcceptedItemsForBuilding(IBuildingDefinition buildingDefinition)
    {
        CleanAcceptedList();

        // Decor definitions are matched to the building registered under the Decor type, as in the
        // recipe lookup.
        var buildingToUse = _baseBuildings.First(x => x.BuildingTypeId ==
            (buildingDefinition.IsDecor ? (long)BuildingType.Decor : buildingDefinition.BuildingTypeId));
        IEnumerable<ResourceDefinition> acceptedItems = buildingToUse._acceptedInputs.Select(x => x.InternalResource);

        // A building with no explicit accepted inputs but a non-zero input buffer accepts every
        // item, so all definitions are listed. With a zero-stack buffer, the list stays empty and
        // the heading is hidden.
        if (!acceptedItems.Any() && buildingToUse.GetInputBuffer().MaxStacks != 0)
        {
            acceptedItems = _itemDefinitions;
        }

        foreach (var resourceDefinition in acceptedItems.FilterOutItemsToNotShow().Distinct())
        {
            var option = Instantiate(itemSelectionPrefab, acceptedItemSelectionParent);
            option.GetComponent<WikiBuildingRecipe>().Init(resourceDefinition);
        }

        acceptedItemsText.SetActive(acceptedItems.Any());
    }

    /// <summary>
    /// The heading object is a child of the same parent, so it is kept while item rows are
    /// destroyed.
    /// </summary>
    private void CleanAcceptedList()
    {
        foreach (Transform childTransform in acceptedItemSelectionParent.transform)
        {
            if (childTransform.gameObject != acceptedItemsText)
                Destroy(childTransform.gameObject);
        }
    }

    /// <summary>
    /// Both section headings share this parent with the rows and are skipped.
    /// </summary>
    private void CleanItemList()
    {
        foreach (Transform childTransform in itemSelectionParent.transform)
        {
            if (childTransform.gameObject != craftableText && childTransform.gameObject != buyableText)
                Destroy(childTransform.gameObject);
        }
    }
}
