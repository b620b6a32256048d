/*
 * Runs the lifecycle of faction requests: at Start it loads each faction's request definitions
 * from Addressables, then tries to generate six requests and one more on each day change, up to
 * maximumCurrentRequests. The player accepts a request and delivers items through
 * UpdatePossibleRequestsWithItems; FinishRequest removes it from the current set and, if it was
 * accepted, grades it into a FactionRequestResult kept under the same Guid. AcceptResult pays out
 * score, gold and unlocks, then drops the result and its timed task. Saves keep only request Ids
 * plus result data, so OnLoad needs those tasks to be available in TimeBasedTaskManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using RensaTro.Items;
using RensaTro.SaveSystem;
using RensaTro.Utils;
using Economy;
using JetBrains.Annotations;
using ModCore;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Random = System.Random;

public class FactionRequestManager : MonoSingleton<FactionRequestManager>, ISaveSystemEntity
{
    public static readonly List<long> EmptyMaterialTypeList = new List<long>
    {
        (long)MaterialItemType.None
    };

    /// <summary>
    /// Counts every current request, accepted or not; generation stops once it is reached.
    /// </summary>
    [SerializeField] private int maximumCurrentRequests = 9;

    /// <summary>
    /// Holds only factions with a non-zero requestsWeight and at least one request entry of
    /// non-zero weight, so zero-weight factions are never drawn.
    /// </summary>
    private readonly Dictionary<Faction, int> _factionOddsWithWeight = new Dictionary<Faction, int>();

    private Random _random;
    /// <summary>
    /// Requests still open, keyed by Id; a request leaves this when finished and goes to
    /// _finishedFactionRequests only if it was accepted.
    /// </summary>
    private Dictionary<Guid, FactionRequestTask> _currentFactionRequests = new Dictionary<Guid, FactionRequestTask>();

    private Dictionary<Faction, FactionRequestDefinition> _factionRequestDefinitions;
    private Dictionary<Guid, FactionRequestResult> _finishedFactionRequests = new Dictionary<Guid, FactionRequestResult>();
    /// <summary>
    /// Raised when the set of requests changes: a new request on a day change, a delivery that used
    /// items, or an accepted result.
    /// </summary>
    public EventHandler factionRequestsUpdated;

    /// <summary>
    /// Raised with the single request that was accepted or finished after acceptance.
    /// </summary>
    public EventHandler<FactionRequestTask> factionRequestUpdated;

    private void Start()
    {
        // Seeds from the hash of the game seed string, falling back to a fixed string when no seed
        // is set.
        _random = new Random((MonoSingleton<GameOptionsManager>.Instance.Options.Seed ?? "SELVOVAN").GetHashCode());

        // Intersection mode loads only assets carrying both labels; WaitForCompletion blocks until
        // they are loaded.
        var factionRequestHandle = Addressables.LoadAssetsAsync<FactionRequestDefinition>(new List<string> { "faction", "request" }, _ => { },
            Addressables.MergeMode.Intersection);

        var factionRequestDefinitions = factionRequestHandle.WaitForCompletion();

        // Keyed by faction, so two definitions for the same faction would make ToDictionary throw.
        _factionRequestDefinitions = factionRequestDefinitions?.Select(x => (FactionRequestDefinition)x.Clone())?.ToDictionary(x => x.faction, x => x) ??
                                     new Dictionary<Faction, FactionRequestDefinition>();

        foreach (var factionRequest in _factionRequestDefinitions.Values.Where(factionRequest =>
                     factionRequest.requestsWeight != 0 && factionRequest.possibleRequests.Any(x => x.weight != 0))) _factionOddsWithWeight.Add(factionRequest.faction, factionRequest.requestsWeight);

        MonoSingleton<DayNightManager>.Instance.DayChanged += OnDayChange;

        // Each call may add nothing (cap reached, no eligible entry, zero count), so Start yields
        // at most six requests.
        GenerateNewRequest();
        GenerateNewRequest();
        GenerateNewRequest();
        GenerateNewRequest();
        GenerateNewRequest();
        GenerateNewRequest();
    }

    public bool IsItemBlueprintUnlocked(long itemType)
    {
        // Blueprints are unlocked under their item key (ResourceBase.GetKeyForMaterial), for an item or a specific item type alike.
        return MonoSingleton<UnlockablesManager>.Instance.HasUnlockedItemBlueprint("item_" + MonoSingleton<IdTranslator>.Instance.GetNameForId(itemType).ToLower());
    }

    public GameObject GetRequestPrefabForFaction(Faction faction)
    {
        // GetRequestDefinitionForFaction returns null for a faction with no definition, so callers
        // must pass a faction that has one.
        return GetRequestDefinitionForFaction(faction).factionRequestVisual;
    }

    private FactionRequestDefinition GetRequestDefinitionForFaction(Faction faction)
    {
        return !_factionRequestDefinitions.ContainsKey(faction) ? null : _factionRequestDefinitions[faction];
    }

    public List<FactionRequestTask> GetFactionRequests(Faction? faction)
    {
        // A null faction returns every current request; both branches sort by duration, shortest
        // first.
        return faction == null
            ? _currentFactionRequests.Values.OrderBy(x => x.duration).ToList()
            : _currentFactionRequests.Values.Where(x => x.faction == faction).OrderBy(x => x.duration).ToList();
    }

    public List<FactionRequestTask> GetFinishedRequests(Faction? faction)
    {
        // Only the unfiltered list is sorted by duration; the per-faction list keeps dictionary
        // order.
        return faction == null
            ? _finishedFactionRequests.Values.Select(x => x.request).OrderBy(x => x.duration).ToList()
            : _finishedFactionRequests.Values.Where(x => x.request.faction == faction).Select(x => x.request).ToList();
    }

    public bool IsRequestFinished(FactionRequestTask request)
    {
        return _finishedFactionRequests.ContainsKey(request.Id);
    }

    public FactionRequestResult GetResultForFinishedRequest(FactionRequestTask request)
    {
        return IsRequestFinished(request) ? _finishedFactionRequests[request.Id] : null;
    }

    private void OnDayChange(object sender, EventArgs e)
    {
        // Listeners are notified only when a request was actually added.
        if (GenerateNewRequest())
        {
            factionRequestsUpdated?.Invoke(this, EventArgs.Empty);
        }
    }

    private bool GenerateNewRequest()
    {
        if (_currentFactionRequests.Count >= maximumCurrentRequests) return false;

        var faction = _factionOddsWithWeight.GetRandomFromDictionaryWithWeight(_random);
        var definition = GetRequestDefinitionForFaction(faction);

        if (definition is null || !definition.possibleRequests.Any()) return false;

        // Skips zero-weight entries and entries whose resource already matches one of this
        // faction's current requests, so a faction does not ask twice for the same item.
        var requests = definition.possibleRequests.Where(request => request.weight != 0 && FactionIsCurrentlyNotRequestingItem(faction, request.resource)).ToList();

        if (!requests.Any()) return false;

        var initialRequest = requests.ToDictionary(request => request, request => request.weight).GetRandomFromDictionaryWithWeight(_random);

        var resource = initialRequest.resource;
        var components = initialRequest.components;

        // Next(101) yields 0 to 100, so t runs from 0 to 1 in 101 steps; the float result is
        // truncated below, so 10.9 becomes 10.
        var count = Mathf.Lerp(
            resource.Count * definition.GetMinimumRequestedItemsModifier(initialRequest),
            resource.Count * definition.GetMaximumRequestedItemsModifier(initialRequest),
            _random.Next(101) / 100f
        );

        var requestedItem = new ResourceRequirement(resource.InnerResource, (int)count);

        // Calculate the reward based on the item count and faction
        var pricePerItem = MonoSingleton<EconomyService>.Instance.CalculateDynamicPriceForItem(requestedItem.InnerResource, faction);

        // Truncated to int before rounding: a price of 30, 40 items and modifier 1.0 give 1200.
        var reward = (int)(pricePerItem * requestedItem.Count * definition.GetGoldRewardModifier(initialRequest));

        // Rounds up to the next multiple of 50: 1210 becomes 1250, 1200 and 0 stay as they are.
        reward = (int)Math.Ceiling(reward / 50d) * 50;

        var title = definition.GetTitle(initialRequest, _random);

        // Generate a duration for this request
        var duration = definition.GetMinimumAmountOfDays(initialRequest) + _random.Next(definition.GetMaximumAmountOfDays(initialRequest) - definition.GetMinimumAmountOfDays(initialRequest) + 1);

        // Checked after the title and duration draws, so a rejected attempt has still advanced
        // _random; a base Count of 1 with a low roll and a modifier below 1 truncates to 0.
        if (requestedItem.Count == 0 || requestedItem.InnerResource is null) return false;

        // pricePerItem is stored so failure results can pay per delivered item later.
        var request = new FactionRequestTask(Guid.NewGuid(), Tasks.TaskTimeUnit.Day, duration, title, faction, requestedItem, components, pricePerItem, reward);

        _currentFactionRequests.Add(request.Id, request);

        return true;
    }

    public void AcceptRequest(FactionRequestTask request)
    {
        if (request == null) return;

        var itemKey = request.GetItemKey().Key;

        // The blueprint for the requested item is unlocked when the request is accepted, before
        // the result is known.
        MonoSingleton<UnlockablesManager>.Instance.UnlockItemBlueprint(itemKey, false);
        request.accepted = true;

        factionRequestUpdated?.Invoke(this, request);
    }

    public List<ResourceRequirement> UpdatePossibleRequestsWithItems(Faction faction, List<ResourceRequirement> items)
    {
        if (items == null || !items.Any()) return new List<ResourceRequirement>();

        var itemsUsedForRequests = new List<ResourceRequirement>();

        // Only accepted requests of this faction take deliveries.
        var requests = GetFactionRequests(faction).Where(r => r.accepted).ToList();

        items.ForEach(item =>
        {
            var request = LookForRequestWithResource(requests, item);

            if (request == null) return;

            // Example: 10 requested, 7 delivered, item of 5 gives 12 > 10, so delivered becomes
            // 10, the item's count becomes the leftover 2 and the request finishes; that item is
            // not added to the returned list. An exact fill (7 + 3) takes the else branch, leaving
            // the request current with all items delivered.
            if (request.deliveredItemCount + item.Count > request.RequestedItemCount())
            {
                var available = request.deliveredItemCount + item.Count - request.RequestedItemCount();
                request.deliveredItemCount = request.RequestedItemCount();
                item.UpdateCount(available);
                // Finishing removes the request from the current set. It is also dropped from the
                // local requests list, so later items in this same call can't match it.
                requests.Remove(request);
                FinishRequest(request);
            }
            else
            {
                request.deliveredItemCount += item.Count;
                itemsUsedForRequests.Add(item);
            }
        });

        // Requests finished above notify through FinishRequest instead, so this fires only when
        // some item was used whole.
        if (itemsUsedForRequests.Any()) factionRequestsUpdated?.Invoke(this, EventArgs.Empty);

        return itemsUsedForRequests;
    }

    public void FinishRequest(FactionRequestTask request)
    {
        if (request == null) return;

        Debug.Log($"Request {request.Id} finished");

        // Removed even when not accepted; such a request gets no result and simply disappears.
        _currentFactionRequests.Remove(request.Id);
        if (!request.accepted) return;

        request.FinishRequest();
        var result = CalculateResultForRequest(request);

        // Add throws if the same Id is finished twice.
        _finishedFactionRequests.Add(request.Id, result);
        factionRequestUpdated?.Invoke(this, request);

        ToastManager.Instance.ShowToast(ToastType.INFO, "toast_info_request_finished".Translate(), 10f);
    }

    /// <summary>
    /// For debug purposes - calculates results instantly and saves them in the result dictionary
    /// </summary>
    /// <param name="request"></param>
    public void DebugFinishRequest(FactionRequestTask request)
    {
        // Fills the delivery first so the result is graded as a success or critical success by
        // time left.
        request.deliveredItemCount = request.RequestedItemCount();
        FinishRequest(request);
    }

    public void AcceptResult(FactionRequestResult result)
    {
        if (result == null) return;

        // Score, gold and any unlock are applied before the result and its task are removed.
        MonoSingleton<FactionManager>.Instance.IncreaseFactionScore(result.request.faction, result.factionScoreChange);
        GoldHelper.AddGold(result.reward);

        if (result.unlockedBuilding is not null) MonoSingleton<UnlockablesManager>.Instance.UnlockGridItem(result.unlockedBuilding.Name);
        if (result.unlockedBlueprint is not null)
            MonoSingleton<UnlockablesManager>.Instance.UnlockItemBlueprint(result.unlockedBlueprint.InternalResource.GetResourceKey().Key, false);

        _finishedFactionRequests.Remove(result.request.Id);
        // Removes the timed task too, so a loaded save can no longer resolve this Id.
        MonoSingleton<TimeBasedTaskManager>.Instance.RemoveTask(result.request.Id);

        factionRequestsUpdated?.Invoke(this, EventArgs.Empty);
        MonoSingleton<ItemStatsManager>.Instance.UpdateCustomStat("requests_completed", 1);

        // Per-faction counter key uses the lowercased faction name.
        MonoSingleton<ItemStatsManager>.Instance.UpdateCustomStat($"requests_completed_{result.request.faction.ToString().ToLower()}", 1);

        var resourceDef = MonoSingleton<ResourceDefinitionManager>.Instance.getResourceItemDefinition(result.request.requestedItem.InnerResource);
        if (resourceDef != null && resourceDef.HasComponents)
        {
            MonoSingleton<ItemStatsManager>.Instance.UpdateCustomStat("component_based_requests_completed", 1);
        }

        // Milestones are processed after the stat counters are updated, so they see this
        // completion.
        MonoSingleton<MilestoneManager>.Instance.ProcessStatsKeyMilestones();
        MonoSingleton<MilestoneManager>.Instance.ProcessSpecificMilestones();
    }

    private FactionRequestResult CalculateResultForRequest(FactionRequestTask request)
    {
        var factionRequestDefinition = GetRequestDefinitionForFaction(request.faction);
        var requestDefinition = factionRequestDefinition.GetRequestForResource(request.requestedItem);

        if (request.AllItemsDelivered())
        {
            // Check if finished in a critical success time frame compared to duration
            return request.DurationLeft >= (request.duration * factionRequestDefinition.GetPercentageDaysForCriticalSuccess(requestDefinition))
                ? HandleCriticalSuccessResult(request, factionRequestDefinition, requestDefinition)
                : HandleSuccessResult(request, factionRequestDefinition, requestDefinition);
        }

        // Check if finished in a critical failure percentage of items or above
        return request.deliveredItemCount < request.RequestedItemCount() * factionRequestDefinition.GetPercentageItemsForCriticalFailure(requestDefinition)
            ? HandleCriticalFailureResult(request, factionRequestDefinition, requestDefinition)
            : HandleFailureResult(request, factionRequestDefinition, requestDefinition);
    }

    public bool FactionIsCurrentlyNotRequestingItem(Faction faction, ResourceRequirement item)
    {
        if (item == null) return false;

        var requests = GetFactionRequests(faction);

        return LookForRequestWithResource(requests, item) == null;
    }

    private FactionRequestTask LookForRequestWithResource(IEnumerable<FactionRequestTask> requests, ResourceRequirement item)
    {
        var requestsForItem = requests.Where(task => ItemMatchesRequest(task.requestedItem, item.InnerResource)).ToList();

        // A request matches only when each of its components is matched by some component of the
        // item; a request with no components matches any item of the right type, because All over
        // an empty list is true.
        return requestsForItem.Where(task => task.GetComponents().All(component => item.GetComponents().Any(itemComponent => ItemMatchesRequest(component, itemComponent, item)))).ToList().FirstOrDefault();
    }

    private bool ItemMatchesRequest(ResourceRequirement requestedItem, ResourceBase item, [CanBeNull] ResourceRequirement parentItem = null)
    {
        // Item type and specific item type must both match first.
        if (!item.IsItemType(requestedItem.ItemTypeId) || !item.IsSpecificItemType(requestedItem.SpecificItemTypeId)) return false;

        var hasMaterialItemTypes = requestedItem.MaterialItemTypeIds?.Any() ?? false;
        // When the request lists material types, the item's list must have the same count and
        // every entry must be listed: {A,B} matches {B,A} but not {A}. An empty list accepts any
        // material.
        var matchesMaterialItemTypes = !hasMaterialItemTypes ||
            item.MaterialItemTypeIds.All(m => requestedItem.MaterialItemTypeIds.Contains(m)) && item.MaterialItemTypeIds.Count == requestedItem.MaterialItemTypeIds.Count;

        return matchesMaterialItemTypes &&
               (parentItem == null || requestedItem.Count == 0 || parentItem.GetComponentsCountDict()[item.GetHashCode()] == requestedItem.Count);
    }

    private FactionRequestResult HandleCriticalSuccessResult(FactionRequestTask request, FactionRequestDefinition definition,
        FactionRequestItem requestDefinition)
    {
        // Critical success score is the upper bound times the critical modifier, truncated: 10 and
        // 1.5 give 15.
        var result = new FactionRequestResult(request, definition.GetResultMessage(requestDefinition, RequestResult.CriticalSuccessMoney))
        {
            factionScoreChange = (int)(definition.GetFactionScoreChangeUpperBound(requestDefinition) * definition.GetCriticalFactionScoreModifier(requestDefinition)),
            reward = request.reward
        };

        var unlockables = definition.GetUnlockables(requestDefinition);

        // With no unlockables the gold is multiplied instead; with unlockables the base reward
        // stays and one unlock is drawn.
        if (!unlockables.Any())
        {
            result.reward = (int)(result.reward * definition.GetCriticalSuccessGoldRewardModifier(requestDefinition));

            return result;
        }
        
        var unlockable = unlockables[_random.Next(unlockables.Count)];
        result.resultMessage = definition.GetResultMessage(requestDefinition, RequestResult.CriticalSuccessBuildingBlueprint);

        // An unlockable of neither type leaves both unlock fields null while keeping the
        // building/blueprint message.
        switch (unlockable)
        {
            case BuildingDefinition building:
                result.unlockedBuilding = building;
                break;
            case ResourceDefinition blueprint:
                result.unlockedBlueprint = blueprint;
                break;
        }

        return result;
    }

    private FactionRequestResult HandleSuccessResult(FactionRequestTask request, FactionRequestDefinition definition, FactionRequestItem requestDefinition)
    {
        // A plain success gives the upper score bound and the rounded reward set at generation.
        return new FactionRequestResult(request, definition.GetResultMessage(requestDefinition, RequestResult.Success))
        {
            factionScoreChange = definition.GetFactionScoreChangeUpperBound(requestDefinition),
            reward = request.reward
        };
    }

    private FactionRequestResult HandleCriticalFailureResult(FactionRequestTask request, FactionRequestDefinition definition, FactionRequestItem requestDefinition)
    {
        return new FactionRequestResult(request, definition.GetResultMessage(requestDefinition, RequestResult.CriticalFailure))
        {
            factionScoreChange = (int)(definition.GetFactionScoreChangeLowerBound(requestDefinition) * definition.GetCriticalFactionScoreModifier(requestDefinition)),
            reward = (int)(request.deliveredItemCount * request.pricePerItem * definition.GetCriticalFailureGoldRewardModifier(requestDefinition))
        };
    }

    private FactionRequestResult HandleFailureResult(FactionRequestTask request, FactionRequestDefinition definition, FactionRequestItem requestDefinition)
    {
        // Places the delivery between the critical failure threshold and full delivery: 20
        // requested, 0.25 gives threshold 5; 11 delivered gives 6 of 15, so t = 0.4.
        var percentageRequested = (int)(request.RequestedItemCount() * definition.GetPercentageItemsForCriticalFailure(requestDefinition));
        var itemCount = request.deliveredItemCount - percentageRequested;
        var percentageBelowPercentage = request.RequestedItemCount() - percentageRequested;
        var percentage = (float)itemCount / percentageBelowPercentage;

        // Mathf.Lerp clamps t to 0..1; with bounds -10 and 10 and t = 0.4 the change is -2.
        var factionScoreChange = Mathf.Lerp(
            definition.GetFactionScoreChangeLowerBound(requestDefinition),
            definition.GetFactionScoreChangeUpperBound(requestDefinition),
            percentage
        );
        
        // Pays the stored price per delivered item, with no modifier or rounding.
        var reward = request.deliveredItemCount * request.pricePerItem;

        return new FactionRequestResult(request, definition.GetResultMessage(requestDefinition, RequestResult.Failure))
        {
            factionScoreChange = (int)factionScoreChange,
            reward = reward
        };
    }

    #region Save Methods

    public object OnSave()
    {
        // Current requests are saved as Ids only; the tasks themselves are resolved from
        // TimeBasedTaskManager on load.
        return new FactionRequestSaveData(_currentFactionRequests, _finishedFactionRequests);
    }

    public void OnLoad(SaveData saveData)
    {
        // Without saved request data both dictionaries are left as they are.
        if (saveData.factionRequestSaveData == null) return;

        // Each Id is resolved through TimeBasedTaskManager and cast to FactionRequestTask.
        _currentFactionRequests = saveData.factionRequestSaveData.currentFactionRequests
            .ToDictionary(x => x, x => (FactionRequestTask)MonoSingleton<TimeBasedTaskManager>.Instance.GetTask(x));

        _finishedFactionRequests = saveData.factionRequestSaveData.finishedFactionRequests
            .ToDictionary(x => x.requestId, x => new FactionRequestResult(x));
    }

    #endregion
}

/// <summary>
/// Graded outcome of a finished request, held until AcceptResult applies its score, gold and
/// unlocks.
/// </summary>
public class FactionRequestResult
{
    public FactionRequestTask request;
    public string resultMessage;
    public int factionScoreChange;
    public IGridTypeDefinition unlockedBuilding;
    public ResourceDefinition unlockedBlueprint;
    public int reward;

    public FactionRequestResult(FactionRequestTask request, string resultMessage)
    {
        this.request = request;
        this.resultMessage = resultMessage;
    }

    public FactionRequestResult(FactionRequestResultSaveData saveData)
    {
        // The request is resolved by Id through TimeBasedTaskManager, so its task has to be loaded
        // first.
        request = (FactionRequestTask)MonoSingleton<TimeBasedTaskManager>.Instance.GetTask(saveData.requestId);
        resultMessage = saveData.resultMessage;
        factionScoreChange = saveData.factionScoreChange;
        // The saved building comes back without its models and icon; its asset has them.
        unlockedBuilding = saveData.unlockedBuilding == null ? null
            : Addressables.LoadAssetAsync<IBuildingDefinition>($"Assets/Adressables/Buildings/{saveData.unlockedBuilding.Name}.asset").WaitForCompletion();
        unlockedBlueprint = saveData.unlockedBlueprint;
        reward = saveData.reward;
    }
}

#region Save Classes

[Serializable]
public class FactionRequestSaveData
{
    public List<Guid> currentFactionRequests;
    public List<FactionRequestResultSaveData> finishedFactionRequests;

    public FactionRequestSaveData()
    {
    }

    public FactionRequestSaveData(Dictionary<Guid, FactionRequestTask> currentFactionRequests, Dictionary<Guid, FactionRequestResult> finishedFactionRequests)
    {
        // Stores only request Ids, not request objects.
        this.currentFactionRequests = currentFactionRequests.Values.Select(x => x.Id).ToList();
        this.finishedFactionRequests = finishedFactionRequests.Values.Select(x => new FactionRequestResultSaveData(x)).ToList();
    }
}

[Serializable]
public class FactionRequestResultSaveData
{
    public Guid requestId;
    public string resultMessage;
    public int factionScoreChange;
    public IGridTypeDefinition unlockedBuilding;
    public ResourceDefinition unlockedBlueprint;
    public int reward;

    public FactionRequestResultSaveData()
    {
    }

    /// <summary>
    /// Replaces the request with its Id; the unlock definitions are kept as the same references.
    /// </summary>
    public FactionRequestResultSaveData(FactionRequestResult result)
    {
        requestId = result.request.Id;
        resultMessage = result.resultMessage;
        factionScoreChange = result.factionScoreChange;
        unlockedBuilding = result.unlockedBuilding;
        unlockedBlueprint = result.unlockedBlueprint;
        reward = result.reward;
    }
}

#endregion
