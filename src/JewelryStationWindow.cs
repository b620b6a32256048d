/*
 * Window for a JewelryStation that lets the player choose a recipe, choose which accepted input
 * fills each input stack, and choose optional required resources through a fixed set of dropdowns;
 * it also shows progress and output. Start dereferences station, so Initialize must run first. A
 * recipe change sets the recipe on the station, refreshes the input view, rebuilds the dropdowns
 * and reapplies them. Any dropdown change clears all optional requirements on the station and then
 * re-adds each selection that is not NoItem. A debug button, shown only when debugging is allowed,
 * fills the input buffer with test material.
 */
using RensaTro.Items;
using RensaTro.Enums;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using ModCore;
using UnityEngine.UI;
using RensaTro.Buildings;


public class JewelryStationWindow : BaseBuildingWindow
{

	[Header("Inputs")]
	[Space]
	[SerializeField] private SelectableInventoryVisualizer inputVisualizer;
	[Header("Current recipe")]
	[Space]
	[SerializeField] private SelectableRecipeUI currentRecipe;
	/// <summary>
	/// The number of these dropdowns caps how many optional requirements can be chosen, counting
	/// repeats.
	/// </summary>
	[SerializeField] private List<SelectableRecipeUI> requiredOptionals;

	[SerializeField]
	private InventoryVisualizer progressVisualizer;
	public TMP_Text currentProgress;

	[Header("Outputs")]
	[Space]
	[SerializeField] private InventoryVisualizer outputVisualizer;

	[Header("Debug")]
	[Space]

	[SerializeField] private Button debugButton;

	/// <summary>
	/// NoItem is a sentinel meaning "no selection". It is always option 0 in the optional dropdowns
	/// and is matched only by SpecificItemTypeId.
	/// </summary>
	private static ResourceBase NoItem = new(new List<long> { (long)MaterialItemType.None }, (long)ItemType.None,
		(long)SpecificItemType.NoItem, false, 0, null, DifficultyToCreate.Unobtainable, RarityTier.Unobtainable, false);
	public JewelryStation station { get; set; }

	void Start()
	{
		inputVisualizer.SelectionChanged += InputSelectionChanged;
		// The recipe options flatten the option entries of every available recipe into one list.
		currentRecipe.Initialize(station.SelectedRecipe.InternalResource,
			station.AvailableRecipes.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(),
			(long)BuildingType.JewelryStation);
		currentRecipe.SelectionChanged += RecipeChanged;

		// Adds 20 each of diamond, ruby and copper ingot to the input buffer.
		debugButton.onClick.AddListener(() =>
		{
			var input1Def = new ResourceBase(new List<long> { (long)MaterialItemType.None },
				(long)ItemType.None,
				(long)SpecificItemType.Diamond,
				false, 0, null, DifficultyToCreate.Unobtainable, RarityTier.Unobtainable, false);
			var input2Def = new ResourceBase(new List<long> { (long)MaterialItemType.None },
				(long)ItemType.None,
				(long)SpecificItemType.Ruby,
				false, 0, null, DifficultyToCreate.Unobtainable, RarityTier.Unobtainable, false);

			var input3Def = new ResourceBase(new List<long> { (long)MaterialItemType.Copper },
				(long)ItemType.Ingot,
				(long)SpecificItemType.None,
				false, 0, null, DifficultyToCreate.Unobtainable, RarityTier.Unobtainable, false);
			List<ResourceRequirement> inputs = new()
			{
				new ResourceRequirement(input1Def, 20, false),
				new ResourceRequirement(input2Def, 20, false),
				new ResourceRequirement(input3Def, 20, false),
			};
			station.GetInputBuffer().AddResources(inputs);
		});
		foreach (var dropdown in requiredOptionals)
		{
			// Every dropdown shares one handler, which rereads all dropdowns and ignores the index
			// it receives.
			dropdown.dropdown.onValueChanged.AddListener(UpdateValues);
		}
	}

	private void UpdateValues(int arg0)
	{
		// Clearing first and then re-adding means a dropdown switched back to NoItem drops its
		// requirement. Two dropdowns set to the same resource call SetOptionalRequired twice for
		// it.
		station.ClearAllOptionalRequired();
		foreach (var resource in requiredOptionals.Select(dropdown => dropdown.GetSelectedItem()).Where(resource => resource.SpecificItemTypeId != JewelryStationWindow.NoItem.SpecificItemTypeId))
		{
			station.SetOptionalRequired(resource, true);
		}
	}

	private void RecipeChanged(object sender, ResourceBase e)
	{
		station.SetRecipe(e);
		// This runs after SetRecipe, so the view reads FilteredInputs and SelectedAcceptedInputs
		// as they stand after the change.
		inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);
		// A new recipe invalidates the old optional choices, so the dropdowns are rebuilt for the
		// new recipe before being applied to the station.
		InitializeOptionalDropdowns();
		// Pushes the rebuilt dropdown state back to the station; the argument is unused.
		UpdateValues(0);
	}

	private void InputSelectionChanged(object sender, SelectionChangeEventArgs e)
	{
		// ItemIndex points into FilteredInputs, the same list the visualizer was given, so the
		// chosen position maps straight to a resource. The view is then rebuilt to show the
		// choice.
		station.SelectedAcceptedInputs[e.StackIndex] = station.FilteredInputs[e.ItemIndex].InnerResource;
		inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);
	}

	public void Initialize(JewelryStation newStation)
	{
		base.Initialize();
		station = newStation;
		inputVisualizer.Initiallize(station.GetInputBuffer(), station.FilteredInputs.Select(r => r.InnerResource).ToList(), station.SelectedAcceptedInputs);
		outputVisualizer.Initialize(station.GetOutputBuffer());
		InitializeOptionalDropdowns();

		this.debugButton.gameObject.SetActive(BuildFeatureManager.Instance.DebugAllowed);
	}

	private void InitializeOptionalDropdowns()
	{
		// First throws if the selected recipe has no entry for the JewelryStation building type.
		var optionalList = station.SelectedRecipe.Recipes.First(x => x.BuildingTypeId == (long)BuildingType.JewelryStation).Optionals.Cast<ResourceRequirement>().ToList();
		optionalList.Insert(0, new ResourceRequirement(NoItem, 0, false));
		foreach (var dropdown in requiredOptionals)
		{
			// Every dropdown starts at NoItem; saved choices are applied below.
			dropdown.Initialize(NoItem, optionalList.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(), (long)BuildingType.JewelryStation);
		}

		var optionalResources = station.RequiredOptionalResources;
		int arrayIndex = 0;
		// Each saved resource fills as many dropdowns in order as its count. For example, {ruby:
		// 2, diamond: 1} sets dropdowns 0 and 1 to ruby and dropdown 2 to diamond. If the counts
		// add up to more than the number of dropdowns, the requiredOptionals indexer throws.
		for (int i = 0; i < optionalResources.Keys.Count; i++)
		{
			for (int j = 0; j < optionalResources.Values.ToList()[i]; j++)
			{
				requiredOptionals[arrayIndex].Initialize(optionalResources.Keys.ToList()[i],optionalList.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(), (long)BuildingType.JewelryStation);
				arrayIndex++;
			}
		}
	}
}
