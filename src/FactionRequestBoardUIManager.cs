/*
 * Shows a list of faction requests, filtered by a faction dropdown, and keeps it in step with the
 * request manager. Start builds the dropdown, subscribes to the manager's list-wide and
 * single-request events, and fills the list once. Every list-wide change, or a change of filter,
 * clears all rows and rebuilds them from the manager. A change to one request only refreshes that
 * request's row. Each row is keyed by its task in Entries and is handed the shared detail panel so
 * that a click on it can open that request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Enums;
using TMPro;
using UnityEngine;

public class FactionRequestBoardUIManager : MonoBehaviour
{
    [SerializeField] private GameObject parent;
    [SerializeField] private GameObject defaultPrefab;

    [SerializeField] private TMP_Dropdown factionFilter;
    [SerializeField] private FactionRequestUI factionRequestUI;
    
    
    private Dictionary<FactionRequestTask, GameObject> Entries { get; set; } = new ();
    /// <summary>
    /// Parallel to the dropdown options: index 0 is null, meaning all factions, and the following
    /// entries follow the enum order used for the labels. A dropdown index can therefore be used
    /// directly as an index into this list.
    /// </summary>
    private readonly List<Faction?> _factions = new();

    public void Start()
    {
        InitializeFactionFilter();
        MonoSingleton<FactionRequestManager>.Instance.factionRequestsUpdated += OnFactionRequestsUpdated;
        MonoSingleton<FactionRequestManager>.Instance.factionRequestUpdated += OnFactionRequestUpdated;
        factionFilter.onValueChanged.AddListener(OnFactionFilterChanged);

        OnFactionRequestsUpdated(this, EventArgs.Empty);
    }

    public void SetFactionFilter(Faction? faction)
    {
        // Builds the options first, so the call also works before Start has run.
        InitializeFactionFilter();
        var index = _factions.IndexOf(faction);
        // The list is only rebuilt from this change once Start has added the dropdown listener.
        factionFilter.value = index;
    }
    
    public void OnDestroy()
    {
        MonoSingleton<FactionRequestManager>.Instance.factionRequestsUpdated -= OnFactionRequestsUpdated;
        MonoSingleton<FactionRequestManager>.Instance.factionRequestUpdated -= OnFactionRequestUpdated;
    }

    private void InitializeFactionFilter()
    {
        // Guard that makes the method idempotent, because both Start and SetFactionFilter call it.
        if (_factions.Any())
        {
            return;
        }
        
        _factions.Add(null);
        _factions.AddRange(Enum.GetValues(typeof(Faction)).Cast<Faction?>());
        var factionDropdownValues = Enum.GetValues(typeof(Faction))
            .Cast<Faction>()
            .Select(x => LocalisationSystem.GetLocalisedValue($"faction_{x.ToString().ToLower()}"))
            .ToList();

        factionFilter.ClearOptions();
        factionFilter.AddOptions(new List<string>{LocalisationSystem.GetLocalisedValue("lbl_requests_all_factions")});
        factionFilter.AddOptions(factionDropdownValues);
        
        Canvas.ForceUpdateCanvases();

        // Only when the content sits inside a ScrollRect is the parent's height set to 0, with its
        // width kept.
        if (parent.GetComponentInParent<UnityEngine.UI.ScrollRect>() == null)
        {
            return;
        }
        var prevSize = parent.GetComponent<RectTransform>().sizeDelta;
        Vector2 newSize = new Vector2(prevSize.x, 0);
        parent.GetComponent<RectTransform>().sizeDelta = newSize;
    }

    private void OnFactionFilterChanged(int index)
    {
        OnFactionRequestsUpdated(this, EventArgs.Empty);
    }
    
    private void OnFactionRequestsUpdated(object sender, EventArgs e)
    {
        // Skips the rebuild while the filter is not built yet: with an empty list, 0 <= 0 returns.
        if (_factions.Count <= factionFilter.value)
        {
            return;
        }

        var faction = GetSelectedFaction();
        var finishedRequests = MonoSingleton<FactionRequestManager>.Instance.GetFinishedRequests(faction);
        var factionRequests = MonoSingleton<FactionRequestManager>.Instance.GetFactionRequests(faction);
        
        // Finished requests come first. The open ones follow, with accepted ones ahead of
        // unaccepted ones, because true sorts above false in the descending order.
        finishedRequests.AddRange(factionRequests.OrderByDescending(request => request.accepted));
        
        InitializeList(finishedRequests);
    }
    
    private void OnFactionRequestUpdated(object sender, FactionRequestTask task)
    {
        // Only tasks that already have a row are refreshed. Any other task waits for the next full
        // rebuild.
        if (!Entries.ContainsKey(task))
        {
            return;
        }

        Entries[task].GetComponent<FactionRequestUIItem>().Init(task, factionRequestUI);
    }

    public void InitializeList(List<FactionRequestTask> startValues)
    {
        // Copies the keys first because RemoveEntry removes from the dictionary, and changing a
        // dictionary while enumerating it throws.
        Entries.Keys.ToList().ForEach(RemoveEntry);
        startValues.ForEach(CreateEntry);
    }

    private void RemoveEntry(FactionRequestTask item)
    {
        if (!Entries.ContainsKey(item))
        {
            return;
        }

        var instance = Entries[item];
        Entries.Remove(item);

        Destroy(instance);
    }

    private void CreateEntry(FactionRequestTask item)
    {
        // A task that appears twice in the input gets a single row.
        if (Entries.ContainsKey(item))
        {
            return;
        }

        var prefab = MonoSingleton<FactionRequestManager>.Instance.GetRequestPrefabForFaction(item.faction);
        // Falls back to defaultPrefab when the manager gives no prefab for the faction. Unity's
        // bool conversion treats a null or destroyed object as false.
        var instance = Instantiate(prefab ? prefab : defaultPrefab, parent.transform);
        Entries.Add(item, instance);

        instance.GetComponent<FactionRequestUIItem>().Init(item, factionRequestUI);
    }
    
    private Faction? GetSelectedFaction()
    {
        return _factions[factionFilter.value];
    }
}
