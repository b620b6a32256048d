/*
 * Manages the optional-ingredient toggles. Each toggle writes its on or off state to the building
 * for its resource. Only the toggles whose resource is an optional in the building's recipe for
 * the selected item are shown.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.Items;
using UnityEngine;

public class CraftingOptionals : MonoBehaviour
{
	[SerializeField]
	private List<CraftingOptionalToggle> craftingOptionalTogglesList;

	/// <summary>
	/// Each call adds another listener to every toggle, so it is called once per window.
	/// </summary>
	public void PersistOptionalToggledToBuilding(BaseBuilding building)
	{
		craftingOptionalTogglesList.ForEach(toggle => {
			toggle.toggle.onValueChanged.AddListener(value => {
				building.SetOptionalRequired(toggle.resource.InternalResource, value);
			});
		});
	}

	/// <summary>
	/// Is fired when a recipe is selected.
	/// Will show only the toggles that are required for the currently selected recipe.
	/// </summary>
	public void DisplayOptionalTogglesForRecipe(BaseBuilding building, ResourceBase resource)
	{
		// Picks the recipe for the selected resource whose BuildingTypeId matches this building's
		// type.
		ResourceRecipe currentRecipe = MonoSingleton<ResourceDefinitionManager>.Instance
			.getResourceItemDefinition(resource)
			.InternalPrivateRecipes.Find(recipe => recipe.BuildingTypeId == building.BuildingTypeId);

		foreach(CraftingOptionalToggle craftingToggle in craftingOptionalTogglesList)
		{
			// A toggle is shown when any optional in that recipe has the same ItemTypeId as the
			// toggle's resource.
			bool enabled = currentRecipe.InternalOptionals.Any(r => r.InnerResource.ItemTypeId == craftingToggle.resource.InternalResource.ItemTypeId);
			craftingToggle.toggle.gameObject.SetActive(enabled);
		}
	}
}
