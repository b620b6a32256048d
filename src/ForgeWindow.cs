/*
 * Binds a forge station to its window: input slots, a recipe picker with category filtering, and
 * an output view. Start subscribes to the input and recipe selection events. Picking a recipe or
 * changing an input slot writes to the station first and then rebuilds the input visualizer from
 * the station's input buffer, filtered inputs and selected accepted inputs, so the view shows the
 * station's state after the change. Initialize must set the station before Start runs, because
 * Start reads the station's selected and available recipes.
 */
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Items;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ForgeWindow : BaseBuildingWindow
{
    public ForgeStation station { get; set; }

    [Header("Inputs")]
    [Space]
    [SerializeField]
    private SelectableInventoryVisualizer inputVisualizer;

    [Header("Current recipe")]
    [Space]
    [SerializeField]
    private SelectableRecipeUI currentRecipe;
    [SerializeField]
    private ResourceCategories categories;

    [Header("Outputs")]
    [Space]
    [SerializeField]
    private InventoryVisualizer outputVisualizer;

    private void Start()
    {
        inputVisualizer.SelectionChanged += InputSelectionChanged;
        // Each available recipe can expand into several dropdown options through SelectMany, so
        // there can be more options than recipes.
        currentRecipe.Initialize(station.SelectedRecipe.InternalResource, station.AvailableRecipes
            .SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(),
            (long)RensaTro.Enums.BuildingType.ForgeStation);
        currentRecipe.SelectionChanged += RecipeChanged;

        categories.Initialize(station, currentRecipe);
    }

    private void InputSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        // The item index points into the station's filtered input list, so the resource is read
        // from that list before the visualizer is rebuilt from it.
        station.SetSelectedInput(e.StackIndex, station.FilteredInputs[e.ItemIndex].InnerResource);
        inputVisualizer.Initiallize(station.GetInputBuffer(),
            station.FilteredInputs.Select(
                r =>
                {
                    return r.InnerResource;
                }).ToList(), station.SelectedAcceptedInputs);

    }

    private void RecipeChanged(object sender, ResourceBase e)
    {
        station.SetRecipe(e);
        inputVisualizer.Initiallize(station.GetInputBuffer(),
            station.FilteredInputs.Select(
                r =>
                {
                    return r.InnerResource;
                }).ToList(), station.SelectedAcceptedInputs);
    }
    public void Initialize(ForgeStation newStation)
    {
        Initialize();

        station = newStation;

        inputVisualizer.Initiallize(station.GetInputBuffer(), 
            station.FilteredInputs.Select(
            r =>
            {
                return r.InnerResource;
            }).ToList(), station.SelectedAcceptedInputs);

        outputVisualizer.Initialize(station.GetOutputBuffer());
    }
}
