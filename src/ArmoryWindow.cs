/*
 * Runs the armory window: input-slot selection, a recipe dropdown filtered by categories, toggles
 * for the selected recipe's optional ingredients, and the output buffer. Initialize(newStation)
 * has to run before Start, which reads station and the inherited building. Changing the recipe
 * updates the station, shows the toggles that belong to the new recipe, and redraws the input
 * slots.
 */
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using System.Linq;
using UnityEngine;

public class ArmoryWindow : BaseBuildingWindow
{
	public Armory station { get; set; }

	#region Inputs
	[Header("Inputs")]
	[Space]
	[SerializeField] private SelectableInventoryVisualizer inputVisualizer;
	#endregion
	#region Slider
	[Header("Current recipe")]
	[Space]
	[SerializeField] private SelectableRecipeUI currentRecipe;
	[SerializeField] private ResourceCategories categories;
	[SerializeField] private CraftingOptionals craftingOptionals;
	#endregion
	#region Outputs
	[Header("Outputs")]
	[Space]
	[SerializeField] private InventoryVisualizer outputVisualizer;
	#endregion

	private void Start()
	{
		inputVisualizer.SelectionChanged += InputSelectionChanged;

		currentRecipe.Initialize(
			station.SelectedRecipe.InternalResource,
			station.AvailableRecipes.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(),
			(long)BuildingType.Armory);
		currentRecipe.SelectionChanged += RecipeChanged;

		// The category filter gets both the station and the recipe dropdown it controls.
		categories.Initialize(station, currentRecipe);

		// The toggle listeners are registered once here, and the toggles for the current recipe
		// are then shown.
		craftingOptionals.PersistOptionalToggledToBuilding(building);
		craftingOptionals.DisplayOptionalTogglesForRecipe(building, station.SelectedRecipe.InternalResource);
	}

	private void InputSelectionChanged(object sender, SelectionChangeEventArgs e)
	{
		// Writes the slot's choice directly into the station's SelectedAcceptedInputs, then
		// rebuilds the visualizer from it.
		station.SelectedAcceptedInputs[e.StackIndex] = station.FilteredInputs[e.ItemIndex].InnerResource;
		inputVisualizer.Initiallize(
			station.GetInputBuffer(),
			station.FilteredInputs.Select(r => r.InnerResource).ToList(),
			station.SelectedAcceptedInputs);
	}

	private void RecipeChanged(object sender, ResourceBase e)
	{
		// The station is updated first, so that the toggle display and the input slots read its
		// state after the change.
		station.SetRecipe(e);
		craftingOptionals.DisplayOptionalTogglesForRecipe(building, e);
		inputVisualizer.Initiallize(
			station.GetInputBuffer(),
			station.FilteredInputs.Select(r => r.InnerResource).ToList(),
			station.SelectedAcceptedInputs);
	}

	public void Initialize(Armory newStation)
	{
		Initialize();

		station = newStation;

		inputVisualizer.Initiallize(
			station.GetInputBuffer(),
			station.FilteredInputs.Select(r => r.InnerResource).ToList(),
			station.SelectedAcceptedInputs);

		outputVisualizer.Initialize(station.GetOutputBuffer());
	}
}
