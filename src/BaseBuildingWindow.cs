/*
 * Base class for building windows. Initialize is called by each subclass's own Initialize: it
 * refreshes the crafting, generation and fuel displays, adds a rename listener for renameable
 * buildings, and hides the move button until an architect atelier exists. OnTick repeats those
 * refreshes every tick. building has to be set before Initialize runs.
 */
using RensaTro.Buildings;
using RensaTro.Items;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseBuildingWindow : MonoBehaviour
{
	[HideInInspector] public BaseBuilding building;
	
	[SerializeField] protected RensaTro.DragWindow dragWindow;

	#region Sliders
	[Header("Sliders")]
	[SerializeField] protected ImageSlider craftingSlider;
	[SerializeField] protected ImageSlider generationSlider;
	[SerializeField] protected Slider fuelSlider;
	[SerializeField] protected InventoryVisualizer fuelVisualizer;
	#endregion

	protected void Initialize()
	{
		UpdateCraftingSlider();
		UpdateGenerationSlider();
		UpdateFuelSlider();

		if (building.BuildingDefinition != null && building.BuildingDefinition.CanBeRenamed)
		{
			dragWindow.RegisterCustomListener(building.Name).onValueChanged.AddListener(NameChanged);
		}

		// The move button stays hidden while GridManager has no ArchitectAtelier.
		if (!HasUnlockedArchitectAtelier())
		{
			dragWindow.HideMoveButton();
		}
	}

	private bool HasUnlockedArchitectAtelier()
	{
		return GridManager.Instance.ArchitectAtelier != null;
	}

	private void NameChanged(string name)
	{
		building.Name = name;
	}

	public virtual void OnTick()
	{
		UpdateCraftingSlider();
		UpdateGenerationSlider();
		UpdateFuelSlider();
	}

	/// <summary>
	/// Each slider update returns early when its control is not assigned, so a window can omit any
	/// of them.
	/// </summary>
	private void UpdateCraftingSlider()
	{
		if (craftingSlider == null)
		{
			return;
		}

		// When nothing is being crafted, the maximum falls back to 99 and the item is null.
		int ticksToCompleteItem = building.CurrentlyCraftingRecipe != null ? building.CurrentlyCraftingRecipe.TicksToCompleteItem : 99;
		ResourceBase itemBeingCrafted = building.CurrentlyCraftingRecipe?.InternalRequirements.FirstOrDefault()?.InnerResource;
		craftingSlider.SetProgress(building.tickCount, ticksToCompleteItem, itemBeingCrafted);
	}

	private void UpdateGenerationSlider()
	{
		if (generationSlider == null)
		{
			return;
		}

		generationSlider.SetProgress(building.currentFrequencyProgress, building.FrequencyAccessor);
	}

	/// <summary>
	/// The fuel slider is refreshed only when fuelVisualizer is assigned, and fuelSlider is then
	/// used without its own check.
	/// </summary>
	private void UpdateFuelSlider()
	{
		if (fuelVisualizer == null)
		{
			return;
		}

		fuelVisualizer.Initialize(building.GetFuelBuffer());

		fuelSlider.maxValue = building.tickCountMaxForFuel;
		fuelSlider.value = building.tickCountRemainingForFuel;
	}
}
