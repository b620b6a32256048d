/*
 * Window for a ModBaseBuilding station. The player picks the accepted input for each input slot
 * and the recipe the station uses, and the window shows the input and output buffers.
 * Initialize(station) must run before Start, because Start reads the station's selected and
 * available recipes to fill the recipe selector. Each input or recipe change is written to the
 * station first. The input visualizer is then rebuilt from the station's input buffer, filtered
 * inputs and current selections.
 */
using RensaTro;
using RensaTro.Items;
using ModCore;
using System.Linq;
using TMPro;
using UnityEngine;

namespace UI.Windows.ModBaseBuilding
{
    public class ModBaseBuildingWindow : BaseBuildingWindow
    {
        [Header("Inputs")]
        [Space]
        [SerializeField] private SelectableInventoryVisualizer inputVisualizer;

        [Header("Current recipe")]
        [Space]
        [SerializeField] private SelectableRecipeUI currentRecipe;

        [Header("Outputs")]
        [Space]
        [SerializeField] private InventoryVisualizer outputVisualizer;

        /// <summary>
        /// Set by Initialize and read by every handler.
        /// </summary>
        public RensaTro.Buildings.ModBaseBuilding station
        {
            get;
            set;
        }

        // Start is called before the first frame update
        private void Start()
        {
            inputVisualizer.SelectionChanged += InputSelectionChanged;

            // The options are the TMP option data of all available recipes, flattened into one
            // list.
            currentRecipe.Initialize(station.SelectedRecipe.InternalResource,
                station.AvailableRecipes.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(),
                station.BuildingTypeId);
            currentRecipe.SelectionChanged += RecipeChanged;
        }

        private void InputSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // Stores the resource at the chosen filtered-input index as the accepted input for
            // that slot. For example, picking item 2 in stack 0 sets SelectedAcceptedInputs[0] to
            // FilteredInputs[2]'s resource.
            station.SelectedAcceptedInputs[e.StackIndex] = station.FilteredInputs[e.ItemIndex].InnerResource;

            inputVisualizer.Initiallize(
                    station.GetInputBuffer(),
                    station.FilteredInputs.Select(r => r.InnerResource).ToList(),
                    station.SelectedAcceptedInputs);
        }

        private void RecipeChanged(object sender, ResourceBase e)
        {
            // The recipe is set before the rebuild so the visualizer reads the station's state
            // after the change.
            station.SetRecipe(e);

            inputVisualizer.Initiallize(
                    station.GetInputBuffer(),
                    station.FilteredInputs.Select(r => r.InnerResource).ToList(),
                        station.SelectedAcceptedInputs);
        }

        public void Initialize(RensaTro.Buildings.ModBaseBuilding newStation)
        {
            // Base setup runs first. The station is stored before the visualizers are bound to its
            // buffers.
            Initialize();

            station = newStation;

            inputVisualizer.Initiallize(
                    station.GetInputBuffer(),
                    station.FilteredInputs.Select(r => r.InnerResource).ToList(),
                        station.SelectedAcceptedInputs);
            outputVisualizer.Initialize(
                    station.GetOutputBuffer());
        }
    }
}
