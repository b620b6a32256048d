/*
 * One row of a buy order: a searchable dropdown of store items and a quantity selector, turned
 * into a ResourceRequirement on request. The dropdown may list a filtered subset, so its indices
 * are mapped back to positions in the full resource key list before use. While the dropdown is
 * open, the search field is shown and focused, and typing rebuilds the options. Closing the
 * dropdown with text left in the field applies the filter and selects the first match. One Init
 * overload must run before the row is used.
 */
using RensaTro.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectableBuyOrderItem : MonoBehaviour
{
    [SerializeField] public TMP_Dropdown itemDropdown;
    [SerializeField] public TMP_InputField itemSearch;
    [SerializeField] public Button deleteButton;
    [SerializeField] public QuantitySelector _quantitySelector;

    private ResourceBase resource;

    private List<StoreDefinition> _storeItems;
    /// <summary>
    /// Options currently listed, or the full key list when a search matches nothing.
    /// </summary>
    private List<TMP_Dropdown.OptionData> _filteredItems;
    private int Quantity => _quantitySelector.CurrentQuantity;

    public void Init(List<StoreDefinition> storeItems, bool initialize = true)
    {
        _storeItems = storeItems.Select(s => s.DuplicateForMaterial()).ToList();
        // The handlers below are attached only after this first fill, so its change event does not
        // reach NewResourceSelected; the explicit call makes the first selection instead.
        PopulateOptions("", true);
        if (initialize)
        {
            NewResourceSelected(0);
        }

        itemDropdown.onValueChanged.AddListener(NewResourceSelected);
        itemSearch.onValueChanged.AddListener(PopulateOptions);
    }

    public void Init(ResourceRequirement requirement, List<StoreDefinition> storeItems)
    {
        // A null requirement falls back to a default row on the first item. So does a requirement
        // whose item type, specific type and materials match no store entry.
        if (requirement == null)
        {
            Init(storeItems);
            return;
        }
        var storeItem = storeItems.FirstOrDefault(
            x => x.Resource.InternalResource.SpecificItemTypeId == requirement.InnerResource.SpecificItemTypeId &&
                 x.Resource.InternalResource.ItemTypeId == requirement.InnerResource.ItemTypeId &&
                 requirement.InnerResource.InternalMaterialItemTypeIds.Contains(x.MaterialItemTypeId));
        if (storeItem == null)
        {
            Init(storeItems);
            return;
        }
        var index = storeItems.IndexOf(storeItem);

        _storeItems = storeItems.Select(s => s.DuplicateForMaterial()).ToList();
        _quantitySelector.SetQuantity(requirement.Count);
        Init(storeItems, false);
        NewResourceSelected(index);
        itemDropdown.value = index;
        itemDropdown.RefreshShownValue();
    }

    private void NewResourceSelected(int index)
    {
        // The filtered index is mapped into the full list because clearing the search, through its
        // change handler, can rebuild the unfiltered options.
        var convertedIndex = GetConvertedIndex(index);
        resource = _storeItems[convertedIndex].Resource.InternalResource;
        ResetInput();
        itemDropdown.SetValueWithoutNotify(convertedIndex);
        // Called directly, so the search field's visibility catches up without waiting for the
        // next frame.
        Update();
    }

    public ResourceRequirement GetResourceRequirement()
    {
        return new ResourceRequirement(resource, Quantity);
    }

    private void PopulateOptions(string filter)
    {
        PopulateOptions(filter, false);
    }

    private void PopulateOptions(string filter, bool emit)
    {
        itemDropdown.ClearOptions();
        // Case-insensitive substring match on the localised name; an empty filter keeps every
        // named item.
        _filteredItems = _storeItems.Select(o => o.Resource.InternalResource.GetResourceKey(o.MaterialItemTypeId))
                .Where(k => k.Localised != null && k.Localised.ToLower().IndexOf(filter.ToLower(), StringComparison.InvariantCulture) >= 0)
                .Select(k => new TMP_Dropdown.OptionData(k.Localised, k.Sprite))
                .ToList();
        itemDropdown.AddOptions(_filteredItems);
        // With emit, the first match is also selected through the change event; without it, the
        // selection is not applied.
        if (_filteredItems.Any())
        {
            if (emit)
            {
                itemDropdown.SetValueWithoutNotify(0);
                itemDropdown.onValueChanged.Invoke(0);
            }
            else
                itemDropdown.SetValueWithoutNotify(0);
        }
        else
        {
            // When nothing matches, the dropdown stays empty, but index lookups still resolve
            // against the full key list.
            _filteredItems = GetResourceKeys().Select(k => new TMP_Dropdown.OptionData(k.Localised, k.Sprite)).ToList();
        }

        itemDropdown.Hide();
        itemDropdown.RefreshShownValue();

        // Filtering while typing reopens the list so the results stay visible.
        if (!emit)
        {
            itemDropdown.Show();
        }
    }

    private int GetConvertedIndex(int itemIndex)
    {
        var optionDataIndex = GetResourceKeys()
            .Select(k => new TMP_Dropdown.OptionData(k.Localised, k.Sprite))
            .ToList();
        // Matches by display text and takes the first hit. E.g. the filter "ir" listing only Iron
        // maps index 0 to Iron's position 2 in Wood, Stone, Iron.
        var filteredItem = _filteredItems[itemIndex];
        return optionDataIndex.IndexOf(optionDataIndex.First(x => x.text == filteredItem.text));
    }

    private IEnumerable<ResourceKeys> GetResourceKeys()
    {
        return _storeItems.SelectMany(s => s.Resource.InternalResource.GetResourceKeys());
    }

    private void ResetInput()
    {
        itemSearch.text = "";
    }

    private void Start()
    {
        itemSearch.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (itemDropdown.IsExpanded)
        {
            if (!itemSearch.gameObject.activeInHierarchy)
            {
                itemSearch.gameObject.SetActive(true);
            }
            // Focus is reapplied every frame while the dropdown is open. Without select-all, new
            // keystrokes do not replace the text already typed.
            itemSearch.onFocusSelectAll = false;
            itemSearch.Select();
            return;
        }
        else
        {
            if (itemSearch.gameObject.activeInHierarchy)
            {
                // Closing with search text selects the first match, then clears the field.
                if (itemSearch.text != "")
                {
                    PopulateOptions(itemSearch.text, true);
                    ResetInput();
                }
                itemSearch.gameObject.SetActive(false);
            }
        }
    }

    public override string ToString()
    {
        if (resource == null)
        {
            return "???";
        }
        var resourceRequirement = GetResourceRequirement();
        var resourceKeys = resourceRequirement.InnerResource.GetResourceKeys().FirstOrDefault();
        if (resourceKeys != null)
        {
            return $"{resourceRequirement.Count}x {resourceKeys.Localised}";
        }

        return "???";
    }
}
