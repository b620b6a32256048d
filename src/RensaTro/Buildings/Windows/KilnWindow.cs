/*
 * Window for a kiln that shows input, progress and output buffers, a recipe selector and a tick
 * counter. Initialize binds the kiln and fills the visualizers. Start then relies on that kiln to
 * build the recipe options and subscribe to selection events. Changing the recipe or an input slot
 * updates the kiln first and then rebuilds the input view from its filtered inputs.
 */
using System.Linq;
using RensaTro.Enums;
using UnityEngine;

namespace RensaTro.Buildings.Windows
{
    public class KilnWindow : BaseBuildingWindow
    {
        [Header("Inputs")]
        [Space]
        [SerializeField]
        SelectableInventoryVisualizer inputVisualizer;

        [Header("Current recipe")]
        [Space]
        [SerializeField]
        SelectableRecipeUI currentRecipe;
        
        [SerializeField]
        InventoryVisualizer progressVisualizer;
        
        public TMPro.TMP_Text currentProgress;
        
        [Header("Outputs")]
        [Space]
        [SerializeField]
        InventoryVisualizer outputVisualizer;

        public Kiln station { get; set; }

        /// <summary>
        /// Reads station, so Initialize must have set it before Unity runs Start.
        /// </summary>
        void Start()
        {
            inputVisualizer.SelectionChanged += InputSelectionChanged;
            // Options come from flattening each available recipe's option data, with the kiln's
            // current selected recipe marked as chosen.
            currentRecipe.Initialize(station.SelectedRecipe.InternalResource, station.AvailableRecipes.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(), (long)BuildingType.Kiln);
            currentRecipe.SelectionChanged += RecipeChanged;
        }

        /// <summary>
        /// The input view is rebuilt after SetRecipe because the kiln's filtered inputs and
        /// selected inputs may differ under the new recipe.
        /// </summary>
        void RecipeChanged(object sender, RensaTro.Items.ResourceBase e)
        {
            station.SetRecipe(e);
            inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);
        }

        void InputSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // StackIndex is the input slot and ItemIndex indexes FilteredInputs; the chosen
            // resource is written straight into the kiln's selection list.
            station.SelectedAcceptedInputs[e.StackIndex] = station.FilteredInputs[e.ItemIndex].InnerResource;
            inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);
        }

        public void Initialize(Kiln newStation)
        {
            // The base window setup runs before the station is assigned.
            Initialize();
            station = newStation;
            inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);
            outputVisualizer.Initialize(station.GetOutputBuffer());
            progressVisualizer.Initialize(station.GetProgressBuffer());
        }

        public override void OnTick()
        {
            base.OnTick();
            // Shows tickCount over the recipe's ticks, with 0 when no recipe is being crafted; for
            // example, tick 2 of a 5-tick recipe shows "2/5".
            currentProgress.SetText($"{station.tickCount}/{station.CurrentlyCraftingRecipe?.TicksToCompleteItem ?? 0}");
        }
    }
}
