/*
 * Building window for a fastener station that connects input selection, the recipe dropdown and
 * the output view to the station. Initialize must assign the station before Start runs, because
 * Start reads the station's recipes. After any input or recipe change, the window writes to the
 * station and then rebuilds the input view from the station's buffer, filtered inputs and selected
 * inputs.
 */
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Enums;
using UnityEngine;

public class FastenerStationWindow: BaseBuildingWindow
{
    [Header("Inputs"), Space]
    [SerializeField] private SelectableInventoryVisualizer inputVisualizer;
    
    [Header("Current recipe"), Space]
    [SerializeField] private SelectableRecipeUI currentRecipe;
    
    [Header("Outputs"), Space]
    [SerializeField] private InventoryVisualizer outputVisualizer;
    public FastenerStation station { get; set; }

    private void Start()
    {
        inputVisualizer.SelectionChanged += InputSelectionChanged;
        // Starts the dropdown on the station's current recipe. Its options are the options of all
        // available recipes, flattened into one list and tagged with this building type.
        currentRecipe.Initialize(
            station.SelectedRecipe.InternalResource,
            station.AvailableRecipes.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(),
            (long) BuildingType.FastenerStation
        );
        currentRecipe.SelectionChanged += RecipeChanged;

    }

    private void InputSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        // ItemIndex selects among the station's filtered inputs, and StackIndex is the input slot
        // that receives the choice.
        station.SetSelectedInput(
            e.StackIndex,
            station.FilteredInputs[e.ItemIndex].InnerResource
            );
        inputVisualizer.Initiallize(
            station.GetInputBuffer(),
            station.FilteredInputs.Select(r => r.InnerResource).ToList(),
            station.SelectedAcceptedInputs
            );
    }

    private void RecipeChanged(object sender, RensaTro.Items.ResourceBase e)
    {
        // The station is updated before the input view is rebuilt, so the view reads its state
        // after the recipe change.
        station.SetRecipe(e);
        inputVisualizer.Initiallize(
            station.GetInputBuffer(),
            station.FilteredInputs.Select(r => r.InnerResource).ToList(),
            station.SelectedAcceptedInputs
        );
    }

    public void Initialize(FastenerStation newStation)
    {
        // Runs the base window's setup before this station is assigned.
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
