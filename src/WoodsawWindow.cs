/*
 * Building window for a Woodsaw. Initialize(Woodsaw) stores the station and draws its input and
 * output buffers. Start then fills the recipe selector from the station's available recipes and
 * wires two handlers that write the player's choices back to the station and redraw the inputs.
 * Start reads station, so Initialize must have set it first.
 */
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Items;
using RensaTro.Enums;
using UnityEngine;

public class WoodsawWindow : BaseBuildingWindow
{
    [Header("Inputs")]
    [Space]
    [SerializeField]
    private SelectableInventoryVisualizer inputVisualizer;
    
    [Header("Current recipe")]
    [Space]
    [SerializeField]
    private SelectableRecipeUI currentRecipe;
    
    [Header("Outputs")]
    [Space]
    [SerializeField]
    private InventoryVisualizer outputVisualizer;
    
    public Woodsaw station { get; set; }
    
    // Start is called before the first frame update
    void Start()
    {
        inputVisualizer.SelectionChanged += InputSelectionChanged;

        currentRecipe.Initialize(station.SelectedRecipe.InternalResource,
            station.AvailableRecipes.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(), (long)BuildingType.Woodsaw);
        currentRecipe.SelectionChanged += RecipeChanged;
    } 
    
    private void InputSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        // ItemIndex picks the resource from FilteredInputs and StackIndex picks the input slot it
        // is set for, and the redraw below then shows the new choice.
        station.SetSelectedInput(e.StackIndex, station.FilteredInputs[e.ItemIndex].InnerResource);
        inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);
    }
    void RecipeChanged(object sender, ResourceBase e)
    {
        station.SetRecipe(e);
        
        // The input view is rebuilt only after SetRecipe, so it reads the station's state for the
        // new recipe.
        inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);
    }

    public void Initialize(Woodsaw newStation)
    {
        Initialize();
        station = newStation;
        
        inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);
        
        outputVisualizer.Initialize(station.GetOutputBuffer());
    }
}
