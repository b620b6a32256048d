/*
 * Building window for a fletcher station. It works like the other station windows and also sets up
 * resource categories and optional crafting toggles. Initialize must assign the station before
 * Start runs, because Start reads it. Input and recipe changes are written to the station first,
 * and the input view is then rebuilt from the station's buffers and selections. A recipe change
 * also redraws the optional toggles for the new recipe.
 */
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Enums;
using UnityEngine;

public class FletcherStationWindow: BaseBuildingWindow
{
    [Header("Inputs"), Space]
    [SerializeField] private SelectableInventoryVisualizer inputVisualizer;
    
    [Header("Current recipe"), Space]
    [SerializeField] private SelectableRecipeUI currentRecipe;
    
    [SerializeField] private ResourceCategories categories;
    [SerializeField] private CraftingOptionals craftingOptionals;
    
    [Header("Outputs"), Space]
    [SerializeField] private InventoryVisualizer outputVisualizer;
    public FletcherStation station { get; set; }

    private void Start()
    {
        inputVisualizer.SelectionChanged += InputSelectionChanged;
        currentRecipe.Initialize(
            station.SelectedRecipe.InternalResource,
            station.AvailableRecipes.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(),
            (long) BuildingType.FletcherStation
        );
        currentRecipe.SelectionChanged += RecipeChanged;

        // Category filtering gets both the station and the recipe dropdown that it drives.
        categories.Initialize(station, currentRecipe);
        
        // Stores toggled optionals on the building and then shows the toggles for the recipe
        // currently selected.
        craftingOptionals.PersistOptionalToggledToBuilding(building);
        craftingOptionals.DisplayOptionalTogglesForRecipe(building, station.SelectedRecipe.InternalResource);
    }

    private void InputSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        // Writes the choice straight into the station's selected-input slot. ItemIndex picks among
        // the filtered inputs.
        station.SelectedAcceptedInputs[e.StackIndex] = station.FilteredInputs[e.ItemIndex].InnerResource;
        inputVisualizer.Initiallize(
            station.GetInputBuffer(),
            station.FilteredInputs.Select(r => r.InnerResource).ToList(),
            station.SelectedAcceptedInputs
        );
    }

    private void RecipeChanged(object sender, RensaTro.Items.ResourceBase e)
    {
        station.SetRecipe(e);
        // The toggles follow the newly chosen recipe before the inputs are redrawn.
        craftingOptionals.DisplayOptionalTogglesForRecipe(building, e);
        inputVisualizer.Initiallize(
            station.GetInputBuffer(),
            station.FilteredInputs.Select(r => r.InnerResource).ToList(),
            station.SelectedAcceptedInputs
        );
    }

    public void Initialize(FletcherStation newStation)
    {
        // Runs the base window's setup before the station is assigned and the views are filled.
        Initialize();
        station = newStation;
        inputVisualizer.Initiallize(
            station.GetInputBuffer(),
            station.FilteredInputs.Select(r => r.InnerResource).ToList(),
            station.SelectedAcceptedInputs
        );
        outputVisualizer.Initialize(station.GetOutputBuffer());
    }
}
