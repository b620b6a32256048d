/*
 * Runs the alloy station window: the player picks which resource fills each input-buffer slot,
 * chooses two recipe inputs with a quantity for each, and watches the output buffer.
 * Initialize(newStation) has to run before Start, because Start reads station to fill both
 * dropdowns and to copy the station's current inputs and quantities into the controls. Dropdown
 * and text-field changes go straight to the station's setters. The plus and minus buttons only
 * rewrite the text field, and that field's onValueChanged event then passes the new value on
 * through Quantity1Changed or Quantity2Changed.
 */
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AlloyStationWindow : BaseBuildingWindow
{
	public AlloyStation station { get; set; }

    #region Inputs
    [Header("Inputs")]
	[Space]
	[SerializeField] private SelectableInventoryVisualizer inputVisualizer;
	#endregion

	#region Recipe Inputs
	[Header("Recipe Inputs")]
	[Space]
	[SerializeField] private SelectableRecipeUI input1;
	[SerializeField] private Button increase1, decrease1;
	[SerializeField] private TMP_InputField quantity1;
	/// <summary>
	/// Holds the last value parsed from quantity1, or the last one written by the plus and minus
	/// buttons.
	/// </summary>
	private int currentQuantity1;
	[SerializeField] private SelectableRecipeUI input2;
	[SerializeField] private Button increase2, decrease2;
	[SerializeField] private TMP_InputField quantity2;
	int currentQuantity2;
	#endregion

	#region Outputs
	[Header("Outputs")]
	[Space]
	[SerializeField] private InventoryVisualizer outputVisualizer;
	#endregion

	private void Start()
	{
		inputVisualizer.SelectionChanged += InputSelectionChanged;

		// Both dropdowns get the same option list, built from every filtered input the station
		// offers.
		input1.Initialize(
			station.SelectedRecipe.InternalResource,
			station.FilteredInputs.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(),
			(long)BuildingType.AlloyStation);
		input2.Initialize(
			station.SelectedRecipe.InternalResource,
			station.FilteredInputs.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList(),
			(long)BuildingType.AlloyStation);
		input1.SelectionChanged += Input1Changed;
		input2.SelectionChanged += Input2Changed;
		// The listeners are attached before the text is set below, so the initial text assignment
		// can already reach the quantity handlers.
		quantity1.onValueChanged.AddListener(Quantity1Changed);
		decrease1.onClick.AddListener(Decrease1);
		increase1.onClick.AddListener(Increase1);
		quantity2.onValueChanged.AddListener(Quantity2Changed);
		decrease2.onClick.AddListener(Decrease2);
		increase2.onClick.AddListener(Increase2);

		input1.SelectItem(station.Input1);
		input2.SelectItem(station.Input2);
		quantity1.text = station.input1Quantity.ToString();
		quantity2.text = station.input2Quantity.ToString();
	}

	private void InputSelectionChanged(object sender, SelectionChangeEventArgs e)
	{
		// The slot's choice is stored first, and the visualizer is then rebuilt so that it draws
		// from the updated SelectedAcceptedInputs.
		station.SetSelectedInput(e.StackIndex, station.FilteredInputs[e.ItemIndex].InnerResource);

		inputVisualizer.Initiallize(
			station.GetInputBuffer(),
			station.FilteredInputs.Select(r => r.InnerResource).ToList(),
			station.SelectedAcceptedInputs);
	}

	private void Input1Changed(object sender, ResourceBase e)
	{
		station.SetInput1(e);
	}

	private void Input2Changed(object sender, ResourceBase e)
	{
		station.SetInput2(e);
	}

	/// <summary>
	/// The base Initialize reads the inherited building field, not station, so it can run before
	/// station is assigned.
	/// </summary>
	public void Initialize(AlloyStation newStation)
	{
		Initialize();

		station = newStation;

		inputVisualizer.Initiallize(
			station.GetInputBuffer(),
			station.FilteredInputs.Select(r => r.InnerResource).ToList(),
			station.SelectedAcceptedInputs);

		outputVisualizer.Initialize(station.GetOutputBuffer());
	}

	/// <summary>
	/// Text that does not parse, such as an empty field while the player is typing, is ignored and
	/// the last value is kept. There is no lower bound here, so a typed 0 or -3 is passed to the
	/// station unchanged.
	/// </summary>
	private void Quantity1Changed(string newValue)
	{
		if (!int.TryParse(newValue, out int parsed))
		{
			return;
		}
		currentQuantity1 = parsed;
		station.SetInput1Quantity(currentQuantity1);
	}

	private void Decrease1()
	{
		// Clamps the result to at least 1: with text "1", Math.Max(0, 1) gives 1 again. int.Parse
		// throws if the field does not hold a number.
		currentQuantity1 = Math.Max(int.Parse(quantity1.text) - 1, 1);
		quantity1.text = currentQuantity1.ToString();
	}

	private void Increase1()
	{
		// There is no upper bound; each click adds 1 to whatever the field holds.
		currentQuantity1 = int.Parse(quantity1.text) + 1;
		quantity1.text = currentQuantity1.ToString();
	}

	private void Quantity2Changed(string newValue)
	{
		if (!int.TryParse(newValue, out int parsed))
		{
			return;
		}
		currentQuantity2 = parsed;
		station.SetInput2Quantity(currentQuantity2);
	}

	private void Decrease2()
	{
		currentQuantity2 = Math.Max(int.Parse(quantity2.text) - 1, 1);
		quantity2.text = currentQuantity2.ToString();
	}

	private void Increase2()
	{
		currentQuantity2 = int.Parse(quantity2.text) + 1;
		quantity2.text = currentQuantity2.ToString();
	}
}
