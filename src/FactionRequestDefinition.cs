/*
 * Holds one faction's request configuration as a Unity asset: defaults for titles, result
 * messages, requested-amount modifiers, day bounds, result criteria, gold and faction score
 * rewards, and unlockable buildings and blueprints. Each getter takes a FactionRequestItem and
 * returns the item's own value when the item's matching override flag is set, otherwise the asset
 * default. Callers therefore read these settings through the methods rather than the fields.
 * Related settings are overridden as groups, one flag per group. Unlock rewards are filtered
 * against the UnlockablesManager singleton, so only entries not yet unlocked are offered.
 */
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using RensaTro.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// So basically, what's supposed to be in here?
// Whatever data designers need to be editing when configuring faction behaviour
// Whatever messages we'll display, and when requests were successful etc. and such
// And anything else to that degree :)

[Serializable]
[CreateAssetMenu(fileName = "FactionRequest", menuName = "RensaTro/Faction/Request")]
public class FactionRequestDefinition : ScriptableObject
{
    // General
    [Header("General")]
    public Faction faction;

    [Tooltip("Odds that when a request is generated, it's from this faction")]
    public int requestsWeight = 1;

    [Tooltip("The FactionRequestVisual prefab that should be used, can allow for customized request visuals. if null, it'll use the default prefab.")]
    public GameObject factionRequestVisual;

    /// <summary>
    /// Searched by GetRequestForResource, which matches on the inner resource's ItemTypeId and
    /// returns the first match, or null when nothing matches.
    /// </summary>
    public List<FactionRequestItem> possibleRequests;

    // Configuration - Message codes
    [Header("Message codes")]

    [SerializeField, Tooltip("You can use a single $PARAM$ for the item name substitution in these")]
    private List<string> possibleRequestTitles;

    /// <summary>
    /// The five result messages are asset-wide fallbacks; GetResultMessage uses an item's message
    /// only when that item sets overrideMessageCodes and its text is not blank.
    /// </summary>
    [SerializeField]
    private string criticalSuccessBuildingBlueprintMessage;
    
    [SerializeField]
    private string criticalSuccessMoneyMessage;

    [SerializeField]
    private string successMessage;

    [SerializeField]
    private string failureMessage;

    [SerializeField]
    private string criticalFailureMessage;

    // Configuration for items
    [Header("The amount of requested items modifier")]
   
    [SerializeField, Tooltip("Minimum modifier on possible items count. Eg. if a count of 10 is given for a possible item, the request will ask for at least 5 items")]
    private float minimumRequestedItemsModifier = 0.5f;
    
    /// <summary>
    /// Read through the requested-items modifier getters; an item's overrideRequestedItemsModifier
    /// flag replaces both bounds together, never one alone.
    /// </summary>
    [SerializeField, Tooltip("Maximum modifier on possible items count. Eg. if a count of 10 is given for a possible item, the request will ask for at most 15 items")]
    private float maximumRequestedItemsModifier = 1.5f;

    // Configuration - days
    [Header("The amount of days bounds")]

    [SerializeField, Tooltip("The minimum for the amount of days to be requested")]
    private int minimumAmountOfDays = 5;

    /// <summary>
    /// Both day bounds are replaced together when an item sets overrideAmountOfDays.
    /// </summary>
    [SerializeField, Tooltip("The maximum for the amount of days to be requested")]
    private int maximumAmountOfDays = 10;

    // Configuration for critical success & failure
    // What values are between or higher will count

    [Header("The criteria for critical success/failure")]

    [SerializeField, Tooltip("The percentage of time that has to be remaining, which would result in a critical success")]
    private float percentageDaysForCriticalSuccess = 0.5f;

    /// <summary>
    /// Replaced together with the days percentage when an item sets overrideResultCriteria.
    /// </summary>
    [SerializeField, Tooltip("The percentage of items delivered, which if below this value, will would result in a critical failure")]
    private float percentageItemsForCriticalFailure = 0.2f;

    // Configuration for rewards

    [Header("The building/blueprint rewards")]

    [SerializeField, Tooltip("Buildings a user may unlock upon critical success")]
    private List<BuildingDefinition> possibleBuildingUnlocks;

    /// <summary>
    /// When an item sets overrideBuildingBlueprintReward, its two lists replace both of these, so
    /// an empty item list offers no unlocks of that kind rather than falling back to the asset
    /// lists.
    /// </summary>
    [SerializeField, Tooltip("Item blueprints a user may unlock upon critical success")]
    private List<ResourceDefinition> possibleBlueprintUnlocks;

    // How much you gain with this request (scaled off the worth of delivered items)

    [Header("Gold based rewards")]

    [SerializeField, Tooltip("How much the total sum of item value will be modified with if successful")]
    private float goldRewardModifier = 1.5f;

    /// <summary>
    /// The three gold modifiers switch to the item's values as one group under overrideGoldReward.
    /// </summary>
    [SerializeField, Tooltip("An additional money modifier upon critical success if no blueprints or buildings can be unlocked")]
    private float criticalSuccessGoldRewardModifier = 1.5f;

    [SerializeField, Tooltip("An additional money modifier upon critical failure if no blueprints or buildings can be unlocked")]
    private float criticalFailureGoldRewardModifier = 0.5f;

    /// <summary>
    /// The two score bounds and the critical modifier switch to the item's values as one group
    /// under overrideFactionScoreReward.
    /// </summary>
    [Header("Faction score based rewards")]

    [SerializeField, Tooltip("You lose this amount of faction score if the request failed (Should always be negative or zero)")]
    private int factionScoreChangeLowerBound = -1000;

    [SerializeField, Tooltip("You gain this amount of faction score if the request is fully completed within time")]
    private int factionScoreChangeUpperBound = 1000;

    [SerializeField, Tooltip("A guaranteed additional faction relationship modifier upon critical success/failure")]
    private float criticalFactionScoreModifier = 1.5f;

    // This method is used to try receive a possible request definition from the given item
    public FactionRequestItem GetRequestForResource(ResourceRequirement resource) =>
        possibleRequests.FirstOrDefault(request => request.resource.InnerResource.ItemTypeId == resource.InnerResource.ItemTypeId);

    /*
     * Configuration getters
     */

    public string GetTitle(FactionRequestItem item, System.Random random)
    {
        // A null, empty or whitespace item title falls back to a random asset title. Next(Count)
        // picks an index from 0 to Count-1, so the list needs at least one entry: Next(0) returns
        // 0, and indexing an empty list throws.
        if (string.IsNullOrWhiteSpace(item.title))
            return possibleRequestTitles[random.Next(possibleRequestTitles.Count)];

        return item.title;
    }

    public string GetResultMessage(FactionRequestItem item, RequestResult result)
    {
        // Every branch applies the same rule: the item's message wins only if overrideMessageCodes
        // is set and the message is not blank, so a flagged item with an empty message still gets
        // the asset text.
        switch (result)
        {
            case RequestResult.CriticalSuccessBuildingBlueprint:
                return item.overrideMessageCodes && !string.IsNullOrWhiteSpace(item.criticalSuccessBuildingBlueprintMessage) ? item.criticalSuccessBuildingBlueprintMessage : criticalSuccessBuildingBlueprintMessage;
            case RequestResult.CriticalSuccessMoney:
                return item.overrideMessageCodes && !string.IsNullOrWhiteSpace(item.criticalSuccessMoneyMessage) ? item.criticalSuccessMoneyMessage : criticalSuccessMoneyMessage;
            case RequestResult.Success:
                return item.overrideMessageCodes && !string.IsNullOrWhiteSpace(item.successMessage) ? item.successMessage : successMessage;
            case RequestResult.Failure:
                return item.overrideMessageCodes && !string.IsNullOrWhiteSpace(item.failureMessage) ? item.failureMessage : failureMessage;
            // CriticalFailure shares the default branch, so any result value not listed above also
            // gets the critical-failure message.
            case RequestResult.CriticalFailure:
            default:
                return item.overrideMessageCodes && !string.IsNullOrWhiteSpace(item.criticalFailureMessage) ? item.criticalFailureMessage : criticalFailureMessage;
        }
    }

    /// <summary>
    /// Each getter checks one override flag on the item. For example, an item with
    /// overrideRequestedItemsModifier set and a minimum of 0.8 yields 0.8; without the flag, the
    /// asset's value is returned (0.5 unless edited).
    /// </summary>
    public float GetMinimumRequestedItemsModifier(FactionRequestItem item) =>
        item.overrideRequestedItemsModifier ? item.minimumRequestedItemsModifier : minimumRequestedItemsModifier;

    public float GetMaximumRequestedItemsModifier(FactionRequestItem item) =>
        item.overrideRequestedItemsModifier ? item.maximumRequestedItemsModifier : maximumRequestedItemsModifier;

    public int GetMinimumAmountOfDays(FactionRequestItem item) => 
        item.overrideAmountOfDays ? item.minimumAmountOfDays : minimumAmountOfDays;

    public int GetMaximumAmountOfDays(FactionRequestItem item) =>
        item.overrideAmountOfDays ? item.maximumAmountOfDays : maximumAmountOfDays;

    public float GetPercentageDaysForCriticalSuccess(FactionRequestItem item) => 
        item.overrideResultCriteria ? item.percentageDaysForCriticalSuccess : percentageDaysForCriticalSuccess;

    public float GetPercentageItemsForCriticalFailure(FactionRequestItem item) =>
        item.overrideResultCriteria ? item.percentageItemsForCriticalFailure : percentageItemsForCriticalFailure;

    public float GetGoldRewardModifier(FactionRequestItem item) => 
        item.overrideGoldReward ? item.goldRewardModifier : goldRewardModifier;

    public float GetCriticalSuccessGoldRewardModifier(FactionRequestItem item) => 
        item.overrideGoldReward ? item.criticalSuccessGoldRewardModifier : criticalSuccessGoldRewardModifier;

    public float GetCriticalFailureGoldRewardModifier(FactionRequestItem item) =>
        item.overrideGoldReward ? item.criticalFailureGoldRewardModifier : criticalFailureGoldRewardModifier;

    public int GetFactionScoreChangeLowerBound(FactionRequestItem item) =>
        item.overrideFactionScoreReward ? item.factionScoreChangeLowerBound : factionScoreChangeLowerBound;

    public int GetFactionScoreChangeUpperBound(FactionRequestItem item) => 
        item.overrideFactionScoreReward ? item.factionScoreChangeUpperBound : factionScoreChangeUpperBound;

    public float GetCriticalFactionScoreModifier(FactionRequestItem item) =>
        item.overrideFactionScoreReward ? item.criticalFactionScoreModifier : criticalFactionScoreModifier;

    IEnumerable<BuildingDefinition> GetUnlockableBuildings(FactionRequestItem item)
    {
        // Takes either the item's list or the asset's list whole, then drops buildings that
        // UnlockablesManager reports as already unlocked by Name. The Where is lazy, so the check
        // runs only when the result is enumerated.
        var availableBuildings = item.overrideBuildingBlueprintReward ? item.possibleBuildingUnlocks : possibleBuildingUnlocks;
        return availableBuildings.Where(x => !MonoSingleton<UnlockablesManager>.Instance.HasUnlockedBuilding(x.Name));
    }

    IEnumerable<ResourceDefinition> GetUnlockableBlueprints(FactionRequestItem item)
    {
        var availableBlueprints = item.overrideBuildingBlueprintReward ? item.possibleBlueprintUnlocks : possibleBlueprintUnlocks;
        // Blueprints are checked by the Key of their internal resource's key rather than by a
        // name.
        return availableBlueprints.Where(x => !MonoSingleton<UnlockablesManager>.Instance.HasUnlockedItemBlueprint(x.InternalResource.GetResourceKey().Key));
    }

    // This combines all the unique items/blueprints into a single list
    public List<ScriptableObject> GetUnlockables(FactionRequestItem item)
    {
        // Buildings are cast to ScriptableObject so the blueprint sequence can be appended as the
        // same element type; buildings come first, then blueprints.
        var unlockables =
            GetUnlockableBuildings(item).Select(x => (ScriptableObject)x)
                .Concat(GetUnlockableBlueprints(item));

        // ToList runs both lazy filters now, so the returned list reflects the unlock state at
        // this call and does not change if more is unlocked later.
        return unlockables.ToList();
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy, so the clone shares its lists and referenced assets
    /// with this instance.
    /// </summary>
    public object Clone() =>
        MemberwiseClone();
}
