/*
 * Serializable, inspector-edited description of one request a faction can issue: the wanted
 * resource and optional components, then groups of override values, each group shown in the
 * inspector by MyBox only while its bool toggle is set. FactionRequestManager drops entries with
 * zero weight or whose resource the faction is already requesting, picks one of the rest at
 * weighted random, and hands it to its faction's FactionRequestDefinition getters to get counts,
 * days, rewards and messages.
 */
using System;
using System.Collections.Generic;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using RensaTro.Items;
using MyBox;
using UnityEngine;
using Random = System.Random;

[Serializable]
public class FactionRequestItem
{
    [Tooltip("Title to use when this item is requested, if empty, use one of the default for the faction")]
    public string title;

    /// <summary>
    /// The manager keeps only the resource's InnerResource and rescales its Count, so Count here is
    /// a base amount, not the final amount.
    /// </summary>
    [Tooltip("The resource requested and how many for this request. If material item types is empty, any material is allowed")]
    public ResourceRequirement resource;

    /// <summary>
    /// Passed unchanged into the created task; a delivered item must have a matching component for
    /// every entry listed here.
    /// </summary>
    [Tooltip("The components that the resource should have. If left empty then components will not be checked")]
    public List<ResourceRequirement> components;

    [Tooltip("Allows overriding the message codes of the results")]
    public bool overrideMessageCodes;

    [ConditionalField(nameof(overrideMessageCodes), false)]
    public string criticalSuccessBuildingBlueprintMessage;

    [ConditionalField(nameof(overrideMessageCodes), false)]
    public string criticalSuccessMoneyMessage;

    [ConditionalField(nameof(overrideMessageCodes), false)]
    public string successMessage;

    [ConditionalField(nameof(overrideMessageCodes), false)]
    public string failureMessage;

    [ConditionalField(nameof(overrideMessageCodes), false)]
    public string criticalFailureMessage;

    [Tooltip("Allows overriding the amount of requested items modifier")]
    public bool overrideRequestedItemsModifier;

    /// <summary>
    /// The manager lerps between resource.Count times the minimum and maximum modifiers it obtains
    /// for this item: Count 10 with 0.8 and 1.2 and a roll of 0.5 gives 10.
    /// </summary>
    [ConditionalField(nameof(overrideRequestedItemsModifier), false)]
    public float minimumRequestedItemsModifier;

    [ConditionalField(nameof(overrideRequestedItemsModifier), false)]
    public float maximumRequestedItemsModifier;

    [Tooltip("Allows overriding the amount of days bounds")]
    public bool overrideAmountOfDays;

    /// <summary>
    /// The duration is drawn as min + Next(max - min + 1), so both bounds are possible: 3 and 5
    /// give 3, 4 or 5 days.
    /// </summary>
    [ConditionalField(nameof(overrideAmountOfDays), false)]
    public int minimumAmountOfDays;

    [ConditionalField(nameof(overrideAmountOfDays), false)]
    public int maximumAmountOfDays;

    [Tooltip("Allows overriding the criteria for critical success/failure")]
    public bool overrideResultCriteria;

    /// <summary>
    /// Used as a fraction: with 10 days and 0.3, a full delivery with at least 3 days left is a
    /// critical success.
    /// </summary>
    [ConditionalField(nameof(overrideResultCriteria), false)]
    public float percentageDaysForCriticalSuccess; // % of the total days of the request

    /// <summary>
    /// Used as a fraction: 20 requested and 0.25 means fewer than 5 delivered is a critical
    /// failure.
    /// </summary>
    [ConditionalField(nameof(overrideResultCriteria), false)]
    public float percentageItemsForCriticalFailure; // % of the total items requested

    [Tooltip("Allows overriding gold based rewards")]
    public bool overrideGoldReward;

    [ConditionalField(nameof(overrideGoldReward), false)]
    public float goldRewardModifier;

    [ConditionalField(nameof(overrideGoldReward), false)]
    public float criticalSuccessGoldRewardModifier;

    [ConditionalField(nameof(overrideGoldReward), false)]
    public float criticalFailureGoldRewardModifier;

    [Tooltip("Allows overriding faction score based rewards")]
    public bool overrideFactionScoreReward;

    [ConditionalField(nameof(overrideFactionScoreReward), false)]
    public int factionScoreChangeLowerBound;

    [ConditionalField(nameof(overrideFactionScoreReward), false)]
    public int factionScoreChangeUpperBound;

    [ConditionalField(nameof(overrideFactionScoreReward), false)]
    public float criticalFactionScoreModifier;

    [Tooltip("Allows overriding the building/blueprint rewards")]
    public bool overrideBuildingBlueprintReward;

    [ConditionalField(nameof(overrideBuildingBlueprintReward), false)]
    public List<BuildingDefinition> possibleBuildingUnlocks;

    [ConditionalField(nameof(overrideBuildingBlueprintReward), false)]
    public List<ResourceDefinition> possibleBlueprintUnlocks;

    /// <summary>
    /// A weight of 0 keeps this entry from being picked, and a faction whose entries all weigh 0
    /// never gets requests.
    /// </summary>
    [Tooltip("The chance of this request being generated for this faction")]
    public int weight = 1;
}
