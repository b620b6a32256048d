/*
 * Window for a recycling station showing its input, progress and output buffers, a recipe selector
 * and a tick counter. Initialize binds the station and fills the visualizers, and Start then
 * builds the recipe options from it. Unlike the kiln window, the inputs are display-only.
 */
using System.Linq;
using RensaTro.Enums;
using RensaTro.Items;
using UnityEngine;

namespace RensaTro.Buildings.Windows
{
    public class RecyclingStationWindow : BaseBuildingWindow
    {
        [Header("Inputs")]
        [Space]
        [SerializeField]
        InventoryVisualizer inputVisualizer;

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

        public RecyclingStation station { get; set; }

        /// <summary>
        /// Uses station, so Initialize must run before Start.
        /// </summary>
        void Start()
        {
            currentRecipe.Initialize(station.SelectedRecipe.InternalResource, station.AvailableRecipes.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(), (long)BuildingType.RecyclingStation);
            currentRecipe.SelectionChanged += RecipeChanged;
        }

        void RecipeChanged(object sender, ResourceBase e)
        {
            // Only the recipe is updated; the station's SetRecipe also clears its selected inputs.
            // The input view has no per-slot choices, so it is not rebuilt here.
            station.SetRecipe(e);
        }

        public void Initialize(RecyclingStation newStation)
        {
            Initialize();
            station = newStation;
            inputVisualizer.Initialize(station.GetInputBuffer());
            outputVisualizer.Initialize(station.GetOutputBuffer());
            progressVisualizer.Initialize(station.GetProgressBuffer());
        }

        public override void OnTick()
        {
            base.OnTick();
            // Shows tickCount over the recipe's TicksToCompleteItem, using 0 when there is no
            // current recipe.
            currentProgress.SetText($"{station.tickCount}/{station.CurrentlyCraftingRecipe?.TicksToCompleteItem ?? 0}");
        }
    }
}
