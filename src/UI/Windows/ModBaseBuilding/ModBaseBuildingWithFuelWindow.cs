/*
 * Window for a ModBaseBuilding station that shows a progress buffer and a tick counter, along with
 * input slot selectors, a recipe selector and the output buffer. Initialize(station) binds the
 * input, output and progress visualizers and must run before Start, which fills the recipe
 * selector from the station. Input and recipe changes are written to the station, and the input
 * visualizer is rebuilt after each one. OnTick refreshes the progress text after the base tick
 * work.
 */
using RensaTro;
using RensaTro.Items;
using ModCore;
using System.Linq;
using TMPro;
using UnityEngine;

namespace UI.Windows.ModBaseBuilding
{
    public class ModBaseBuildingWithFuelWindow : BaseBuildingWindow
    {
        [Header("Inputs")]
        [Space]
        [SerializeField] private SelectableInventoryVisualizer inputVisualizer;

        [Header("Current recipe")]
        [Space]
        [SerializeField] private SelectableRecipeUI currentRecipe;
        /// <summary>
        /// Bound to the station's progress buffer in Initialize.
        /// </summary>
        [SerializeField] private InventoryVisualizer progressVisualizer;
        /// <summary>
        /// Shows ticks done out of ticks needed.
        /// </summary>
        public TMP_Text currentProgress;

        [Header("Outputs")]
        [Space]
        [SerializeField] private InventoryVisualizer outputVisualizer;

        public RensaTro.Buildings.ModBaseBuilding station
        {
            get;
            set;
        }

        // Start is called before the first frame update
        private void Start()
        {
            inputVisualizer.SelectionChanged += InputSelectionChanged;

            // The selector receives the current recipe, the flattened option data of every
            // available recipe, and the building type id.
            currentRecipe.Initialize(station.SelectedRecipe.InternalResource,
                station.AvailableRecipes.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(), station.BuildingTypeId);
            currentRecipe.SelectionChanged += RecipeChanged;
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

        private void InputSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // Maps the chosen filtered-input index to its resource and stores it for the given
            // stack slot.
            station.SelectedAcceptedInputs[e.StackIndex] = station.FilteredInputs[e.ItemIndex].InnerResource;

            inputVisualizer.Initiallize(
                    station.GetInputBuffer(),
                    station.FilteredInputs.Select(r => r.InnerResource).ToList(),
                    station.SelectedAcceptedInputs);
        }

        public void Initialize(RensaTro.Buildings.ModBaseBuilding newStation)
        {
            // Base setup runs before the station is stored and the three visualizers are bound.
            Initialize();

            station = newStation;

            inputVisualizer.Initiallize(
                    station.GetInputBuffer(),
                    station.FilteredInputs.Select(r => r.InnerResource).ToList(),
                        station.SelectedAcceptedInputs);
            outputVisualizer.Initialize(
                    station.GetOutputBuffer());
            progressVisualizer.Initialize(
                    station.GetProgressBuffer());
        }

        public override void OnTick()
        {
            base.OnTick();

            // With 3 of 10 ticks done, this reads "3/10". When no recipe is crafting, the right
            // side falls back to 0, for example "3/0".
            currentProgress.SetText($"{station.tickCount}/{station.CurrentlyCraftingRecipe?.TicksToCompleteItem ?? 0}");
        }
    }
}
