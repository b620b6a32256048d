/*
 * Drives one recipe slot: a resource dropdown, a quantity label and a clear button bound to a
 * ResourceManager. Initialize limits the options to unlocked resources. A preselected option
 * outside that set is kept and flagged as invalid. The dropdown is filled with one entry per
 * resource key, and text filtering and the clear button are wired up. Update uses the same
 * open-to-search pattern as a searchable dropdown. OnClear removes the held quantity from the
 * inventory, drops a flagged invalid option and refreshes the visuals.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using RensaTro;
using RensaTro.Items;

public class SelectableInventoryItemUI : MonoBehaviour
{
    [SerializeField]
    public TMP_Dropdown dropdown;

    [SerializeField]
    private TMP_Text _quantityText;

    [SerializeField]
    private TMP_InputField input;

    [SerializeField]
    public Button _clearButton = null;

    [SerializeField]
    public Image invalidOptionForRecipe = null;
    [SerializeField]
    public Image dropdownArrow = null;

    /// <summary>
    /// Shown as the denominator of the quantity label.
    /// </summary>
    private int _maxSize;
    /// <summary>
    /// While this is nonzero the dropdown is locked and the clear button is shown.
    /// </summary>
    public int CurrentQuantity = 0;
    public ResourceBase Resource = null;
    private ResourceManager _inventory;
    /// <summary>
    /// Holds one entry per resource key across Options, in the order the dropdown currently shows.
    /// </summary>
    List<TMP_Dropdown.OptionData> filteredEntries;
    /// <summary>
    /// Set when the preselected option was not among the unlocked options; it drives the
    /// invalid-option marker.
    /// </summary>
    bool _hasInvalidOptionSelected = false;

    List<ResourceBase> Options = new List<ResourceBase>();

    internal void Initialize(ResourceManager inventory, ResourceRequirement item, int maxSize, List<ResourceBase> options, ResourceBase selectedOption)
    {
        SetupInventory(inventory);
        _maxSize = maxSize;

        // An option is kept if it needs no unlock or its blueprint key is unlocked.
        Options = options.Where(o => o.HasToBeUnlocked == false || MonoSingleton<UnlockablesManager>.Instance.HasUnlockedItemBlueprint(o.GetResourceKey().Key)).ToList();

        if (!Options.Contains(selectedOption))
        {
            _hasInvalidOptionSelected = true;
            // The invalid selection is appended so it can still be displayed and selected.
            Options.Add(selectedOption);
        }

        if(item != null)
        {
            CurrentQuantity = item.Count;
            Resource = item.InnerResource;
        }
        else
        {
            // When item is null, CurrentQuantity keeps its previous value.
            Resource = null;
        }

        filteredEntries = Options.SelectMany(o => o.GetResourceKeys()).Select(k => new TMP_Dropdown.OptionData(k.Localised, k.Sprite)).ToList();

        dropdown.options.Clear();
        dropdown.options.AddRange(filteredEntries);
        // The dropdown holds one entry per key, so the index counts the keys of every option
        // before the selected one.
        dropdown.SetValueWithoutNotify(Options.Take(Options.FindLastIndex(o => o == selectedOption)).SelectMany(o => o.GetResourceKeys()).Count());

        UpdateVisuals();

        input.onValueChanged.AddListener(PopulateOptions);
        // The clear button is optional, so it may be null.
        _clearButton?.onClick.AddListener(OnClear);
    }

    private void PopulateOptions(string filter)
    {
        PopulateOptions(filter, false);
    }

    private void PopulateOptions(string filter, bool emit = false)
    {
        dropdown.ClearOptions();

        // The filter runs over every key's localised name, ignoring case.
        filteredEntries = Options.SelectMany(o => o.GetResourceKeys()).Where(x => x.Localised != null && x.Localised.ToLower().IndexOf(filter.ToLower(), System.StringComparison.OrdinalIgnoreCase) >= 0).Select(k => new TMP_Dropdown.OptionData(k.Localised, k.Sprite)).ToList();
        dropdown.options.AddRange(filteredEntries);

        if (filteredEntries.Any())
        {
            if (emit)
            {
                dropdown.SetValueWithoutNotify(0);
                // The event is raised by hand so listeners fire even when the value was already 0,
                // which assigning dropdown.value would not do.
                dropdown.onValueChanged.Invoke(dropdown.value);
            }
            else
            {
                dropdown.SetValueWithoutNotify(0);
            }
        }
        else
        {
            // With no match the dropdown stays empty, while filteredEntries falls back to every
            // key so later index conversion still works.
            filteredEntries = Options.SelectMany(o => o.GetResourceKeys()).Select(k => new TMP_Dropdown.OptionData(k.Localised, k.Sprite)).ToList();
        }

        dropdown.Hide();
        dropdown.RefreshShownValue();

        if (!emit)
        {
            dropdown.Show();
        }
    }

    private void SetupInventory(ResourceManager inventory)
    {
        // Without an inventory the clear button is hidden and _inventory stays null.
        if (inventory == null)
        {
            _clearButton?.gameObject.SetActive(false);
            return;
        }

        _inventory = inventory;
    }

    public void UpdateVisuals()
    {
        _quantityText.SetText($"{CurrentQuantity}/{_maxSize}");
        // For example, "0/5" leaves the dropdown usable with its arrow shown, while "2/5" locks it
        // and shows the clear button instead.
        dropdown.interactable = CurrentQuantity == 0;
        _clearButton?.gameObject.SetActive(CurrentQuantity != 0);
        dropdownArrow?.gameObject.SetActive(CurrentQuantity == 0);
        invalidOptionForRecipe?.gameObject.SetActive(_hasInvalidOptionSelected);
        dropdown.RefreshShownValue();
    }

    internal void UpdateQuantity(int newCount)
    {
        CurrentQuantity = newCount;
        UpdateVisuals();
    }

    internal int GetConvertedIndex(int itemIndex)
    {
        var allResourceKeys = Options.SelectMany(o => o.GetResourceKeys()).Select(k => new TMP_Dropdown.OptionData(k.Localised, k.Sprite)).ToList();
        var filteredItem = filteredEntries[itemIndex];
        // The match is by display text, so duplicate names resolve to the first key; for example,
        // filtered "Iron" maps to the first "Iron" in the full key list.
        return allResourceKeys.IndexOf(allResourceKeys.First(x => x.text == filteredItem.text));
    }

    internal void ResetInput()
    {
        input.text = "";
    }

    void Start()
    {
        input.gameObject.SetActive(false);
    }

    void Update()
    {
        if (dropdown.IsExpanded)
        {
            if (!input.gameObject.activeInHierarchy)
            {
                input.gameObject.SetActive(true);
            }

            input.onFocusSelectAll = false;
            input.Select();
        }
        else 
        {
            if (input.gameObject.activeInHierarchy)
            {
                if (input.text != "")
                {
                    PopulateOptions(input.text, true);
                    ResetInput();
                }

                input.gameObject.SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        // Removes the listener added in Initialize.
        _clearButton?.onClick.RemoveAllListeners();
    }

    void OnClear()
    {
        if(Resource == null)
        {
            return;
        }

        // The whole current quantity of the selected resource is removed from the bound inventory.
        _inventory.RemoveResource(new ResourceRequirement(Resource, CurrentQuantity, false), false, true);
        CurrentQuantity = 0;

        // Once cleared, an invalid option that was selected is dropped, the key list is rebuilt,
        // and value 0 is selected with notification.
        if (_hasInvalidOptionSelected && Options.Contains(Resource))
        {
            Options.Remove(Resource);
            
            dropdown.options.Clear();
            filteredEntries = Options.SelectMany(o => o.GetResourceKeys()).Select(k => new TMP_Dropdown.OptionData(k.Localised, k.Sprite)).ToList();
            dropdown.options.AddRange(filteredEntries);

            _hasInvalidOptionSelected = false;

            dropdown.value = 0;
        }

        UpdateVisuals();
    }
}
