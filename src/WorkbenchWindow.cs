/*
 * Building window for a Workbench. Initialize(Workbench) stores the station and draws its buffers.
 * Start, which needs that station, fills the recipe selector, hands the station and selector to
 * the category filter, and shows the crafting optional toggles for the selected recipe. Input and
 * recipe changes are written to the station, and a recipe change also refreshes the optional
 * toggles before the inputs are redrawn.
 */
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Items;
using RensaTro.Enums;
using UnityEngine;

public class WorkbenchWindow : BaseBuildingWindow
{
    [Header("Inputs")]
    [Space]
    [SerializeField]
    private SelectableInventoryVisualizer inputVisualizer;
    
    [Header("Current recipe")]
    [Space]
    [SerializeField]
    private SelectableRecipeUI currentRecipe;

    [SerializeField] private ResourceCategories categories;

    [SerializeField] private CraftingOptionals craftingOptionals;
    
    [Header("Outputs")]
    [Space]
    [SerializeField]
    private InventoryVisualizer outputVisualizer;
    
    public Workbench station { get; set; }
    
    // Start is called before the first frame update
    void Start()
    {
        inputVisualizer.SelectionChanged += InputSelectionChanged;

        currentRecipe.Initialize(station.SelectedRecipe.InternalResource,
            station.AvailableRecipes.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(), (long)BuildingType.Workbench);
        currentRecipe.SelectionChanged += RecipeChanged;
        // Runs after the selector is initialised, since it receives that selector.
        categories.Initialize(station, currentRecipe);
        
        // Uses building from the base window, and the toggled optionals are persisted to it before
        // the toggles for the current recipe are shown.
        craftingOptionals.PersistOptionalToggledToBuilding(building);
        craftingOptionals.DisplayOptionalTogglesForRecipe(building, station.SelectedRecipe.InternalResource);
    } 
    
    private void InputSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        station.SetSelectedInput(e.StackIndex, station.FilteredInputs[e.ItemIndex].InnerResource);
        this.inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);
    }
    
    void RecipeChanged(object sender, ResourceBase e)
    {
        station.SetRecipe(e);
        // Toggles are redrawn for the newly chosen recipe e, not read back from the station.
        craftingOptionals.DisplayOptionalTogglesForRecipe(building, e);
        inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);
    }

    public void Initialize(Workbench newStation)
    {
        Initialize();
        station = newStation;
        
        inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);
        
        outputVisualizer.Initialize(station.GetOutputBuffer());
    }
}
