/*
 * Shows one milestone category at a time as a tree. Each call clears the old items, fetches that
 * category's milestones from MilestoneManager, sets the horizontal spacing of the first items and
 * the localised heading, then builds the tree and passes each slot its milestone through
 * InitMilestoneUI. Start opens Expansion, and the SetCategory methods switch between categories.
 */
using System;
using System.Linq;
using FI.UI;
using ModCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MilestoneUIManager : MilestoneBaseTreeView {
    [SerializeField]
    private float firstItemsSpacingExpansion = 1600;

    [SerializeField]
    private float firstItemsSpacingFeats = 500;

    [SerializeField]
    private float firstItemsSpacingCreation = 1600;

    [SerializeField]
    private TMP_Text currentCategory;



    public void Start() {
        ShowMilestones(MilestoneCategory.Expansion);
    }

    public void ShowMilestones(MilestoneCategory category) {
        CleanupOldItems();
        var tasks = MonoSingleton<MilestoneManager>.Instance.GetMilestonesForCategory(category);
        firstItemsSpacingX = GetInitialSpacingForCategory(category);
        // The heading key is "milestone_" plus the lowercased category name, for example Feat
        // gives milestone_feat.
        currentCategory.SetText(LocalisationSystem.GetLocalisedValue($"milestone_{category.ToString().ToLower()}"));
        ShowTree(tasks.Select(x => (ITreeViewItem)x).ToList(), InitMilestoneUI);
    }

    /// <summary>
    /// Categories without their own field, such as Processing, fall back to a spacing of 900.
    /// </summary>
    private float GetInitialSpacingForCategory(MilestoneCategory category) =>
        category switch {
            MilestoneCategory.Creation => firstItemsSpacingCreation,
            MilestoneCategory.Expansion => firstItemsSpacingExpansion,
            MilestoneCategory.Feat => firstItemsSpacingFeats,
            _ => 900
        };

    public void InitMilestoneUI((GameObject, ITreeViewItem) item) {
        // The cast relies on every tree item coming from the MilestoneDefinition list that
        // ShowMilestones passes in.
        item.Item1.GetComponent<MilestoneUISlot>().Init((MilestoneDefinition)item.Item2);
    }

    public void SetCategoryCreation() {
        ShowMilestones(MilestoneCategory.Creation);
    }

    public void SetCategoryProcessing() {
        ShowMilestones(MilestoneCategory.Processing);
    }

    public void SetCategoryExpansion() {
        ShowMilestones(MilestoneCategory.Expansion);
    }

    public void SetCategoryFeats() {
        ShowMilestones(MilestoneCategory.Feat);
    }
}
