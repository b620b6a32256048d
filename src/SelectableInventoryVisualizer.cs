/*
 * Builds a row of inventory slot widgets, one per entry in selectedOptions, each showing how many
 * of that resource fall into its stack. Initiallize reuses the existing widgets when the count
 * matches and otherwise destroys them and spawns new ones from the prefab. Either way each widget
 * is re-initialised and its listeners are re-attached. Dropdown changes are raised as
 * SelectionChanged with the slot's sibling index. Global inventory updates or a slot's clear
 * button recompute every slot's quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RensaTro;
using RensaTro.Items;

using TMPro;

using UnityEngine;

public class SelectableInventoryVisualizer : MonoBehaviour
{
	#region Delegates & Events

	public event EventHandler<SelectionChangeEventArgs> SelectionChanged;

	#endregion

	private List<RensaTro.Items.ResourceBase> selectOptions;
	public RensaTro.ResourceManager inventory;

	public GameObject inventorySpawnParent;
	public GameObject inventorySpawnPrefab;

	private List<SelectableInventoryItemUI> items = new List<SelectableInventoryItemUI>();

	public void Initiallize(ResourceManager inventory, List<ResourceBase> selectOptions, List<ResourceBase> selectedOptions)
	{
		this.inventory = inventory;
		this.selectOptions = selectOptions;

		// if last update contained the same number of items as the current update then update the items instead of rebuilding the ui
		if (items != null && items.Count == selectedOptions.Count)
		{
			// Old listeners are removed first because MakeInventoryItemUI adds new ones, which
			// would otherwise stack on every reinitialisation.
			foreach (var s in items)
			{
				s.dropdown.onValueChanged.RemoveAllListeners();
				s._clearButton.onClick.RemoveAllListeners();
			}

			var i = 0;
			var item_save_dict = new Dictionary<ResourceBase, int>();

			foreach (var s in selectedOptions)
			{
				// Numbers repeats of a resource: the first occurrence gets 0, the second 1, and so
				// on. With MaxPerStack 10 and 25 held, the slots get min(10,25)=10, min(10,15)=10
				// and min(10,5)=5, and a fourth slot would get max(0,-5)=0.
				item_save_dict[s] = item_save_dict.ContainsKey(s) ? item_save_dict[s] + 1 : 0;
				MakeInventoryItemUI(new ResourceRequirement(
					s,
					Math.Min(inventory.MaxPerStack, Math.Max(0, inventory.GetCount(s) - inventory.MaxPerStack * item_save_dict[s])),
					false), selectedOptions[i], items[i++]);
			}
		}
		else
		{
			if (items != null)
			{
				foreach (var s in items)
				{
					s.dropdown.onValueChanged.RemoveAllListeners();
					s._clearButton.onClick.RemoveAllListeners();
					Destroy(s.gameObject);
				}
			}

			items = new List<SelectableInventoryItemUI>();
			{
				var item_save_dict = new Dictionary<ResourceBase, int>();
				foreach (var s in selectedOptions)
				{
					item_save_dict[s] = item_save_dict.ContainsKey(s) ? item_save_dict[s] + 1 : 0;
					MakeInventoryItemUI(new ResourceRequirement(
						s,
						Math.Min(inventory.MaxPerStack, Math.Max(0, inventory.GetCount(s) - inventory.MaxPerStack * item_save_dict[s])),
						false), selectedOptions[items.Count], default);
				}
			}
		}

		// Paired with the unsubscribe in OnDestroy.
		EventManager.Instance.UpdateGlobalInventory += UpdateQuantity;
	}

	private SelectableInventoryItemUI MakeInventoryItemUI(ResourceRequirement item, ResourceBase selectedOption, SelectableInventoryItemUI ui = null)
	{
		// no updateable UI was found, create a new one
		if (ui == null)
		{
			ui = Instantiate(inventorySpawnPrefab, inventorySpawnParent.transform).GetComponent<SelectableInventoryItemUI>();
		}

		// set up properties in UI
		ui.Initialize(inventory, item, inventory.MaxPerStack, selectOptions, selectedOption);

		// set up listeners in UI
		ui.dropdown.onValueChanged.AddListener(i => { SelectionChange(ui, ui.gameObject.transform.GetSiblingIndex(), i); });
		// Clearing a slot recomputes all quantities; the null event argument is never read by
		// UpdateQuantity.
		ui._clearButton.onClick.AddListener(() => { UpdateQuantity(this, null); });

		// add UI to list
		if (!items.Contains(ui))
		{
			// Reused widgets are already listed, so only newly spawned ones are appended, in the
			// same order as selectedOptions.
			items.Add(ui);
		}

		return ui;
	}

    private void SelectionChange(SelectableInventoryItemUI ui, int stackIndex, int itemIndex)
    {
		// StackIndex is the widget's sibling position under the spawn parent, read at the moment
		// of change. ItemIndex is the dropdown position converted by the widget.
		SelectionChanged?.Invoke(this, new SelectionChangeEventArgs()
		{
			StackIndex = stackIndex,
			ItemIndex = ui.GetConvertedIndex(itemIndex)
		}); ;
		// Any tooltip left open for the old selection is closed.
		RensaTro.UI.Tooltip.TooltipManager.HideAll();
    }

	private void UpdateQuantity(object sender, Events.GlobalInventoryEventArgs e)
	{
		var item_save_dict = new Dictionary<ResourceBase, int>();

		foreach (var s in items)
		{
			// Uses the same per-resource stack numbering as Initiallize, keyed on each widget's
			// current Resource.
			item_save_dict[s.Resource] = item_save_dict.ContainsKey(s.Resource) ? item_save_dict[s.Resource] + 1 : 0;
			var newcount = Math.Min(inventory.MaxPerStack, Math.Max(0, inventory.GetCount(s.Resource) - inventory.MaxPerStack * item_save_dict[s.Resource]));
			s.UpdateQuantity(newcount);
		}
	}

	private void OnDestroy()
	{
		items.Clear();
		EventManager.Instance.UpdateGlobalInventory -= UpdateQuantity;
	}
}

/// <summary>
/// Payload of SelectionChanged: which slot changed and the option index chosen for it.
/// </summary>
public class SelectionChangeEventArgs : EventArgs
{
    public int StackIndex { get; set; }
    public int ItemIndex { get; set; }
}
