/*
 * Wraps a TextMeshPro dropdown of recipe options with a search field that appears while the list
 * is open. Options holds the full list and filteredEntries holds what the dropdown currently
 * shows. Dropdown indices are therefore mapped back through GetConvertedIndex before
 * SelectionChanged is raised. Update shows and focuses the search input while the list is expanded
 * and applies any typed filter when it closes. After the options change, it fills the shown items'
 * tooltip triggers with the matching resources once the list is open.
 */
using RensaTro;
using RensaTro.Items;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectableRecipeUI : MonoBehaviour
    {
        [SerializeField]
        public TMP_Dropdown dropdown;

        [SerializeField]
        public TMP_InputField input;

        [SerializeField]
        public bool groupItems;

        public ResourceBase currentlySelectedRecipe { get; set; }

        public event EventHandler<ResourceBase> SelectionChanged;

		private List<(TMP_Dropdown.OptionData, ResourceBase)> Options;
		private List<(TMP_Dropdown.OptionData, ResourceBase)> filteredEntries;
		public long BuildingTypeId { get; set; }

		private bool _updatedOptions = false;
		private bool _setTooltipsNextFrame = false;
		public bool dontSetTooltips = false;

		internal void Initialize(ResourceBase item, List<(TMP_Dropdown.OptionData, ResourceBase)> options, long buildingTypeId)
		{
			// The locked-blueprint filter is applied only here; UpdateOptions later takes its list
			// as given.
			Options = options.Where(o => !o.Item2.HasToBeUnlocked || MonoSingleton<UnlockablesManager>.Instance.HasUnlockedItemBlueprint(o.Item2.GetResourceKey().Key)).ToList();

            filteredEntries = Options;

            // AddRange appends, so any options already on the dropdown stay in front of these.
            dropdown.options.AddRange(filteredEntries.Select(x => x.Item1));
            input.onValueChanged.AddListener(PopulateOptions);
            dropdown.onValueChanged.AddListener(ValueChanged);
			BuildingTypeId = buildingTypeId;

			// With no options, the dropdown value and currentlySelectedRecipe are left untouched.
			if (!Options.Any()) return;

			// Picks the last matching option and falls back to the first when item is absent; for
			// example, an item matching entries 2 and 5 selects 5.
			var value = Options.Any(x => x.Item2 == item) ? Options.FindLastIndex(o => o.Item2 == item) : 0;

			dropdown.SetValueWithoutNotify(value);
			currentlySelectedRecipe = Options[value].Item2;

			_updatedOptions = true;
        }

		public ResourceBase GetSelectedItem()
		{
			return Options[dropdown.value].Item2;
		}

		public void SelectItem([CanBeNull] ResourceBase item)
		{
			// Null selects index 0. Setting value through the notifying setter lets ValueChanged
			// run when the index changes.
			dropdown.value = item == null ? 0 : Options.FindLastIndex(o => o.Item2 == item);
		}

        private void ValueChanged(int index)
        {
			// The dropdown index refers to filteredEntries. For example, if a filter leaves
			// entries 3 and 7 of Options, index 1 maps to the first Options entry matching entry
			// 7.
			var realIndex = GetConvertedIndex(index);

			// Without a subscriber, the selection is not stored and the input is not reset.
			if (SelectionChanged == null) return;
			SelectionChanged.Invoke(this, Options[realIndex].Item2);
			currentlySelectedRecipe = Options[realIndex].Item2;

			ResetInput();
			// When the search text was not empty, ResetInput fires PopulateOptions with an empty
			// filter, which restores the full list at value 0. The full-list index is then
			// restored without notifying.
			dropdown.SetValueWithoutNotify(realIndex);

			// Applies the same show/hide logic for the search input right away instead of on the
			// next frame.
			Update();
		}

		private void PopulateOptions(string filter)
		{
			// Typing filters without notifying and keeps the list open.
			PopulateOptions(filter, emit: false);
		}

		private void PopulateOptions(string filter, bool emit)
		{
			dropdown.ClearOptions();
			// Case-insensitive substring match, made by lower-casing both sides; an empty filter
			// keeps every option that has text.
			filteredEntries = Options
				.Where(x => x.Item1.text != null && x.Item1.text.ToLower().IndexOf(filter.ToLower(), StringComparison.InvariantCulture) >= 0)
				.ToList();
			dropdown.options.AddRange(filteredEntries.Select(x => x.Item1));

			if (filteredEntries.Any())
			{
				if(emit)
					dropdown.value = 0;
				else
					dropdown.SetValueWithoutNotify(0);
			}
			else
			{
				// When nothing matches, the dropdown stays empty, but filteredEntries falls back
				// to the full list.
				filteredEntries = Options;
			}

			// Hiding and then, when not emitting, showing again rebuilds the open list so it
			// displays the new options.
			dropdown.Hide();
			dropdown.RefreshShownValue();

			if(!emit)
				dropdown.Show();

			// Tells Update to refresh the tooltip triggers on a later frame.
			_updatedOptions = true;
		}

		public void UpdateOptions(List<(TMP_Dropdown.OptionData, ResourceBase)> options)
		{
			if(options == null) return;
			Options = options;
			// Emitting sets value 0 through the notifying setter, so ValueChanged may run for the
			// new first option.
			PopulateOptions("", true);
		}

		/// <summary>
		/// Sets whether or not the UI will be interactable
		/// </summary>
		/// <param name="value">Whether or not the UI will be interactible</param>
		public void SetInteractable(bool value)
		{
			dropdown.interactable = value;
		}

		private IEnumerable<ResourceKeys> GetResourceKeys()
        {
            if (Options == null) return new List<ResourceKeys>();

            // With groupItems, each option gives one key; otherwise every key each option returns
            // is included.
            return groupItems ? Options.Select(o => o.Item2.GetResourceKey()) : Options.SelectMany(o => o.Item2.GetResourceKeys());
        }

        private int GetConvertedIndex(int itemIndex)
        {
            var filteredItem = filteredEntries[itemIndex];
            // Matches by components when the resource has any, otherwise by type and all
            // materials. Returns the first such entry in Options, or -1.
            return Options.FindIndex(x => filteredItem.Item2.Components.Any() ? filteredItem.Item2.IsSameTypeAndComponents(x.Item2) : filteredItem.Item2.IsSameTypeAndAllMaterials(x.Item2));
        }

		internal void ResetInput()
		{
			input.text = "";
		}

		private void Start()
		{
			// The search input starts hidden and is shown only while the list is open.
			input.gameObject.SetActive(false);
		}

		private void Update()
		{
			if (_updatedOptions)
			{
				// The tooltip pass happens on a later frame than the option change, and only once
				// the dropdown is expanded.
				_setTooltipsNextFrame = true;
				_updatedOptions = false;
			}
			else if (_setTooltipsNextFrame && dropdown.IsExpanded)
			{
				_setTooltipsNextFrame = false;
				if (dontSetTooltips)
					return;

				// Reads the item rows from the first child's first child of the ScrollRect.
				// Trigger i is paired with filteredEntries[i], so their orders must match.
				var tooltipTriggers = dropdown.GetComponentInChildren<ScrollRect>().transform.GetChild(0).transform.GetChild(0)
					.GetComponentsInChildren<ResourceRecipeTooltipTrigger>();
				
				for (var i = 0; i < tooltipTriggers.Length; i++)
				{
					var trigger = tooltipTriggers[i];
					trigger.Resource = filteredEntries[i].Item2;
					trigger.BuildingId = BuildingTypeId;
				}
			}
			if (dropdown.IsExpanded)
			{
				if(!input.gameObject.activeInHierarchy)
					input.gameObject.SetActive(true);
				
				// Focusing the input does not select its existing text, so typing extends the
				// search rather than replacing it.
				input.onFocusSelectAll = false;
				input.Select();
			}
			else if (input.gameObject.activeInHierarchy)
			{
				// On close with search text present, the filter is applied with notification
				// before the input is cleared and hidden.
				if (input.text != "")
				{
					PopulateOptions(input.text, true);
					ResetInput();
				}
				input.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Builds one option per material variant. Each option takes its label and icon from the
		/// key for that variant's first material id, or the default id when the list is empty.
		/// </summary>
		public static List<(TMP_Dropdown.OptionData, ResourceBase)> CreateTMPOptionDataForResourceBase(ResourceBase resourceBase)
		{
			return resourceBase.DuplicateForAllMaterials()
					.Select(resourceForMaterial => new
					{
						resourceForMaterial,
						resourceKey = resourceForMaterial.GetResourceKey(resourceForMaterial.MaterialItemTypeIds.FirstOrDefault())
					})
					.Select(a => (new TMP_Dropdown.OptionData(a.resourceKey.Localised, a.resourceKey.Sprite), a.resourceForMaterial))
					.ToList();
		}
	}
