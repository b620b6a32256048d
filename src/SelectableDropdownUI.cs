/*
 * Wraps a TMP dropdown of (option, resource) pairs with a text filter. Initialize fills the
 * dropdown and wires input changes to PopulateOptions and selection changes to ValueChanged.
 * Filtering rebuilds the dropdown from matching entries. A chosen filtered index is converted back
 * to a full-list index before SelectionChanged is raised. Each frame, Update shows and focuses the
 * input while the dropdown is open, applies any leftover filter text on close, and assigns
 * resources to the row tooltips one frame after the options change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using RensaTro.Items;

public class SelectableDropdownUI : MonoBehaviour
{
    [SerializeField]
    public TMP_Dropdown dropdown;

    [SerializeField]
    private TMP_InputField input;

    [SerializeField]
    private bool groupItems = false;

    /// <summary>
    /// _options is the full list whose indices SelectionChanged reports; _filteredEntries matches
    /// what the dropdown currently shows.
    /// </summary>
    private List<(TMP_Dropdown.OptionData option, ResourceBase ResourceBase)> _options;
    private List<(TMP_Dropdown.OptionData option, ResourceBase ResourceBase)> _filteredEntries;
    /// <summary>
    /// Populating sets this flag, the next Update turns it into _setTooltipsNextFrame, and a later
    /// expanded frame writes the row tooltips once the rows exist.
    /// </summary>
    private bool _updatedOptions = false;
    private bool _setTooltipsNextFrame = false;
    [SerializeField] private ResourceTooltipTrigger _tooltipTrigger;
    private ResourceBase _selectedItem = null;

    public event System.EventHandler<int> SelectionChanged;

    internal void Initialize((TMP_Dropdown.OptionData option, ResourceBase ResourceBase) selected, List<(TMP_Dropdown.OptionData option, ResourceBase ResourceBase)> options)
    {
        _options = options;
        // Both start as the same list, so filtered and full indices agree until a filter is
        // applied.
        _filteredEntries = _options;

        dropdown.options.AddRange(_filteredEntries.Select(x => x.option));
        // FindIndex gives -1 if the selected resource is not in the list.
        dropdown.SetValueWithoutNotify(options.FindIndex(o => o.ResourceBase == selected.ResourceBase));

        input.onValueChanged.AddListener(PopulateOptions);
        dropdown.onValueChanged.AddListener(ValueChanged);
    }

    public void SelectItem(int index)
    {
        dropdown.value = index;
    }

    public void SelectItemWithoutNotify(int index)
    {
        dropdown.SetValueWithoutNotify(index);
    }

    void ValueChanged(int index)
    {
        var converted = GetConvertedIndex(index);

        // With no subscriber, the selected item, input and shown value are left as they were.
        if (SelectionChanged == null)
        {
            return;
        }

        SelectionChanged.Invoke(this, converted);
        _selectedItem = _options[converted].ResourceBase;
        // When the input held text, clearing it fires the input listener, which repopulates with
        // an empty filter and restores the full list, so the converted index is valid for the
        // dropdown.
        ResetInput();
        dropdown.SetValueWithoutNotify(converted);
        // Update is called directly so the flag and input handling take effect in this same frame.
        Update();
    }

    private void PopulateOptions(string filter)
    {
        PopulateOptions(filter, false);
    }

    private void PopulateOptions(string filter, bool emit = false)
    {
        dropdown.ClearOptions();

        // Both strings are lowercased and compared ignoring case; an empty filter keeps every
        // entry with non-null text, and "ore" would match "Iron Ore".
        _filteredEntries = _options.Where(x => x.option.text != null && x.option.text.ToLower().IndexOf(filter.ToLower(), System.StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        dropdown.options.AddRange(_filteredEntries.Select(x => x.option));

        if (_filteredEntries.Any())
        {
            if(emit)
            {
                dropdown.value = 0;
            }
            else
            {
                dropdown.SetValueWithoutNotify(0);
            }
        }
        else
        {
            // With no match the dropdown stays empty while _filteredEntries falls back to the full
            // list.
            _filteredEntries = _options;
        }

        // Hide followed by Show rebuilds the open list with the new options; with emit the list is
        // left closed.
        dropdown.Hide();
        dropdown.RefreshShownValue();

        if (!emit)
        {
            dropdown.Show();
        }

        _updatedOptions = true;
    }
    public void UpdateOptions(List<(TMP_Dropdown.OptionData option, ResourceBase ResourceBase)> options)
    {
        if(options == null)
        {
            return;
        }

        _options = options;
        // Emitting assigns dropdown.value, which raises onValueChanged and so runs ValueChanged.
        PopulateOptions("", true);

        _selectedItem = _filteredEntries[dropdown.value].ResourceBase;
        _tooltipTrigger.Resource = _selectedItem;
    }

    private int GetConvertedIndex(int itemIndex)
    {
        var filteredItem = _filteredEntries[itemIndex];
        // The first full-list entry matching the filtered resource is used, compared by type and
        // components if it has components, else by type and all materials; no match gives -1.
        return _options.FindIndex(x => filteredItem.ResourceBase.Components.Any() ? filteredItem.ResourceBase.IsSameTypeAndComponents(x.ResourceBase) : filteredItem.ResourceBase.IsSameTypeAndAllMaterials(x.ResourceBase));
    }

    void ResetInput()
    {
        input.text = "";
    }

    void Start()
    {
        input.gameObject.SetActive(false);
    }

    void Update()
    {
        if(_updatedOptions)
        {
            _setTooltipsNextFrame = true;
            _updatedOptions = false;
        }
        else if(_setTooltipsNextFrame && dropdown.IsExpanded)
        {
            // The row tooltips are collected from two levels below the scroll rect, and tooltip i
            // gets filtered entry i, which relies on the rows being in option order.
            var toolTips = dropdown.GetComponentInChildren<ScrollRect>().transform.GetChild(0).transform.GetChild(0).GetComponentsInChildren<ResourceTooltipTrigger>();
            for(int i = 0; i < toolTips.Length; i++)
            {
                toolTips[i].Resource = _filteredEntries[i].ResourceBase; ;
            }

            _setTooltipsNextFrame = false;
        }

        if (dropdown.IsExpanded)
        {
            if (!input.gameObject.activeInHierarchy)
            {
                input.gameObject.SetActive(true);
                // Reopening the dropdown also triggers a row-tooltip refresh.
                _setTooltipsNextFrame = true;
            }

            input.onFocusSelectAll = false;
            input.Select();
            // The main tooltip is blanked while the list is open and set back to _selectedItem
            // when it closes.
            _tooltipTrigger.Resource = null;
        }
        else 
        {
            if (input.gameObject.activeInHierarchy)
            {
                if (input.text != "")
                {
                    // Closing with text still typed applies that filter and selects its first
                    // match with notification.
                    PopulateOptions(input.text, true);
                    ResetInput();
                }

                input.gameObject.SetActive(false);
                _tooltipTrigger.Resource = _selectedItem;
            }
        }
    }
}
