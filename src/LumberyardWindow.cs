/*
 * Binds a lumberyard window to its station: it shows the output buffer and a recipe selector whose
 * choice goes back to the station through SetRecipe.
 */
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using System.Linq;
using TMPro;
using UnityEngine;

public class LumberyardWindow : BaseBuildingWindow
{
    [SerializeField] private InventoryVisualizer outputVisualizer;
    [Header("Current recipe")]
    [Space]
    [SerializeField] private SelectableRecipeUI currentRecipe;

    private Lumberyard station { get; set; }

    public void Initialize(Lumberyard newStation)
    {
        Initialize();
        station = newStation;
        outputVisualizer.Initialize(station.GetOutputBuffer());
        // The options are built from every available recipe's inner resource, and the current
        // recipe's resource is preselected.
        currentRecipe.Initialize(station.SelectedRecipe.InternalResource, station.AvailableRecipes.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(), (long)BuildingType.Lumberyard);
        currentRecipe.SelectionChanged += RecipeChanged;
    }

    private void RecipeChanged(object sender, ResourceBase e)
    {
        station.SetRecipe(e);
    }
}
