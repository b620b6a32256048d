/*
 * Shows a refinement station's input, progress and output buffers and a recipe selector, and
 * writes recipe and input choices back to the station. Initialize must assign the station before
 * Unity calls Start, since Start reads its selected and available recipes. After each choice, the
 * input view is rebuilt from the station; each tick refreshes a progress counter.
 */
using System.Linq;
using RensaTro.Enums;
using RensaTro.Items;
using TMPro;
using UnityEngine;

namespace RensaTro.Buildings.Windows
{
    public class RefinementStationWindow : BaseBuildingWindow
    {
        [Header("Inputs")]
        [Space]
        [SerializeField]
        private SelectableInventoryVisualizer inputVisualizer;
        [Header("Current recipe")]
        [Space]
        [SerializeField]
        private SelectableRecipeUI currentRecipe;
        [SerializeField]
        private InventoryVisualizer progressVisualizer;
        public TMP_Text currentProgress;
        [Header("Outputs")]
        [Space]
        [SerializeField]
        private InventoryVisualizer outputVisualizer;
        public RefinementStation station { get; set; }

        private void Start()
        {
            inputVisualizer.SelectionChanged += InputSelectionChanged;
            
            // Dropdown options are flattened from every available recipe, and the building type is
            // passed as a long.
            currentRecipe.Initialize(station.SelectedRecipe.InternalResource, 
                station.AvailableRecipes.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(),
                (long) BuildingType.RefinementStation);
            currentRecipe.SelectionChanged += RecipeChanged;
        }

        private void RecipeChanged(object sender, ResourceBase e)
        {
            station.SetRecipe(e);
            // Rebuilt so the view matches the station's filtered inputs and selections for the new
            // recipe.
            inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), 
                station.SelectedAcceptedInputs);
        }

        private void InputSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // ItemIndex indexes FilteredInputs, the same list the visualizer was given, so both
            // must keep one order.
            station.SetSelectedInput(e.StackIndex, station.FilteredInputs[e.ItemIndex].InnerResource);
            inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), 
                station.SelectedAcceptedInputs);
        }

        public void Initialize(RefinementStation newStation)
        {
            // Base setup runs first, before station is assigned.
            Initialize();

            station = newStation;

            inputVisualizer.Initiallize(station.GetInputBuffer(),
                station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);

            outputVisualizer.Initialize(station.GetOutputBuffer());
            progressVisualizer.Initialize(station.GetProgressBuffer());
        }

        public override void OnTick()
        {
            base.OnTick();
            
            // Shows ticks against the crafting recipe's total, e.g. 3/10, or 3/0 when nothing is
            // crafting.
            currentProgress.SetText($"{station.tickCount}/{station.CurrentlyCraftingRecipe?.TicksToCompleteItem ?? 0}");
        }
    }
}
