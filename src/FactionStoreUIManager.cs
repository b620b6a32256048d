/*
 * A shop window for faction stores. Start fills a dropdown with localised faction names and shows
 * the first faction. Each faction change rebinds the level display, shipping days, the item list
 * and the return manifest. Each spawned item row gets a button that adds one unit of its
 * material-specific resource to the manifest.
 */
using RensaTro.Enums;
using RensaTro.Items;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class FactionStoreUIManager : BaseListSpawnerWindow<FactionStoreDefinition>
{
    [SerializeField] private TMP_Dropdown dropdown;
    [SerializeField] private FactionLevelVisualizer levelVisualizer;
    [SerializeField] private TMP_Text daysRequired;
    [SerializeField] private ReturnManifestItemManager returnManifest;
    public Faction Faction { get; private set; }

    void Start()
    {
        dropdown.ClearOptions();
        // Options follow the enum's declaration order. OnFactionChanged casts the index straight
        // back to Faction, which holds only while the values run 0, 1, 2 and so on.
        var options = System.Enum.GetValues(typeof(Faction))
            .Cast<Faction>()
            .Select(x => LocalisationSystem.GetLocalisedValue($"faction_{x.ToString().ToLower()}"))
            .ToList();

        dropdown.AddOptions(options);
        dropdown.onValueChanged.AddListener(OnFactionChanged);

        ItemAdded += OnItemAdded;
        OnFactionChanged(0);
    }

    private void OnItemAdded(object sender, (FactionStoreDefinition item, GameObject go) e)
    {
        var frag = e.go.GetComponent<FactionStoreDefinitionItemUI>();
        frag.Init(e.item, Faction);
        // The listener captures this row's entry, so each button adds its own item.
        frag.addToReturnManifest.onClick.AddListener(() => AddItemToReturnManifest(e.item));
    }

    private void AddItemToReturnManifest(FactionStoreDefinition item)
    {
        // Each click adds quantity 1 of the material-specific resource.
        returnManifest.AddItem(new ResourceRequirement(item.Resource.DuplicateForMaterial(item.MaterialItemTypeId).InternalResource, 1));
    }

    public void OnFactionChanged(int index)
    {
        var faction = (Faction)index;
        Faction = faction;
        levelVisualizer.Init(faction);
        daysRequired.SetText($"{FactionManager.Instance.GetDaysForShipments(faction)} {LocalisationSystem.GetLocalisedValue("lbl_game_harbor_days")}");
        InitializeList(FactionManager.Instance.GetFactionStoreDefinitions(faction));
        // The manifest is emptied and bound to the new faction before its total is recalculated.
        returnManifest.Clear();
        returnManifest.Faction = Faction;
        returnManifest.CalculateTotalGold();
    }
}
