/*
 * Loads milestone definitions from Addressables under three label groups, tags each with its
 * category, keeps clones in one list, links each clone's prerequisites by TitleKey and computes
 * its starting Achieved state. The Process methods check one requirement type, unlock any
 * milestone whose requirement holds, and raise a flag so the next Tick event runs the
 * special-milestone check as a coroutine. That check evaluates requirements on a worker task, then
 * unlocks on the coroutine. Unlocking marks the milestone, shows a toast, may unlock a Steam
 * achievement and plays a sound. Saving stores achieved TitleKeys; loading runs Init first if
 * needed, then marks those keys achieved.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RensaTro;
using RensaTro.Audio;
using RensaTro.SaveSystem;
using ModCore;
using UI;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class MilestoneManager : MonoSingleton<MilestoneManager>, ISaveSystemEntity {
    /// <summary>
    /// Set at the end of Init; OnLoad reads it so a load that arrives before Init still finds a
    /// filled milestone list.
    /// </summary>
    private bool initialized;

    /// <summary>
    /// Holds the clones made in Init; lookups, unlocking and saving all work on these entries.
    /// </summary>
    private readonly List<MilestoneDefinition> milestones = new List<MilestoneDefinition>();

    private AudioClip _unlockAudioClip;

    /// <summary>
    /// Raised by ProcessMilestonesForType and read by OnTick; SpecificMilestoneCheck lowers it when
    /// a run starts.
    /// </summary>
    private bool _shouldTryProcessSpecificMilestoneOnNextTick;

    /// <summary>
    /// Guard that lets one SpecificMilestoneCheck run at a time; a coroutine started while it is
    /// set ends on its first step.
    /// </summary>
    private bool _specificMilestonesCoroutineRuning;

    public void Init() {
        // The category is written onto each loaded definition before it is cloned below, so the
        // clone carries it.
        var definitions = Addressables
            .LoadAssetsAsync<MilestoneDefinition>(new List<string> { "milestones", "creation" }, a => { })
            .WaitForCompletion().Select(x => {
                x.Category = MilestoneCategory.Creation;
                return x;
            }).ToList();

        definitions.AddRange(Addressables
            .LoadAssetsAsync<MilestoneDefinition>(new List<string> { "milestones", "expansion" }, a => { })
            .WaitForCompletion().Select(x => {
                x.Category = MilestoneCategory.Expansion;
                return x;
            }).ToList());

        definitions.AddRange(Addressables
            .LoadAssetsAsync<MilestoneDefinition>(new List<string> { "milestones", "feats" }, a => { }).WaitForCompletion()
            .Select(x => {
                x.Category = MilestoneCategory.Feat;
                return x;
            }).ToList());

        // Cloning happens before the pass below, so Achieved and the prerequisite list are set on
        // the copies held in milestones.
        definitions.ForEach(x => {
            MilestoneDefinition milestone = (MilestoneDefinition)x.Clone();
            milestones.Add(milestone);
        });

        // This runs as a second pass because prerequisites are matched by TitleKey against the
        // full clone list. For example, a definition whose PrerequisiteMilestones carry two keys
        // found in the list ends up linked to those two clones.
        milestones.ForEach(x => {
            x.InternalPrerequisiteMilestones = milestones
                .Where(y => x.PrerequisiteMilestones.Select(z => z.TitleKey).Contains(y.TitleKey)).ToList();
            x.Achieved = x.IsPossibleToProgress() && CheckAchieved(x);
        });

        // Loaded synchronously here, and played by UnlockMilestone on every unlock.
        _unlockAudioClip = Addressables.LoadAssetAsync<AudioClip>("Audio/SFX/UI/milestone_unlocked").WaitForCompletion();

        // Removed again in OnDestroy.
        MonoSingleton<EventManager>.Instance.Tick += OnTick;
        initialized = true;
    }


    /// <summary>
    /// Runs the deferred special-milestone check only when a Process method has asked for it since
    /// the last run began.
    /// </summary>
    private void OnTick(object sender, System.EventArgs e) {
        if (_shouldTryProcessSpecificMilestoneOnNextTick)
            ProcessSpecificMilestones();
    }

    /// <summary>
    /// Each case returns true at once if the milestone is already achieved; otherwise it asks the
    /// requirement matching RequirementType. Types without a case, such as Road, give false.
    /// </summary>
    private bool CheckAchieved(MilestoneDefinition milestone) {
        return milestone.RequirementType switch {
            MilestoneRequirementType.Resource => milestone.Achieved ||
            milestone.ResourceMilestoneRequirement.HasAllRequirements(),
            MilestoneRequirementType.Building => milestone.Achieved || milestone.BuildingRequirement.HasAllRequirements(),
            MilestoneRequirementType.Worker => milestone.Achieved || milestone.WorkerRequirement.HasAllRequirements(),
            MilestoneRequirementType.BuildingResearch => milestone.Achieved ||
            milestone.BuildingResearchRequirement.HasAllRequirements(),
            MilestoneRequirementType.StatsKey => milestone.Achieved || milestone.StatsKeyRequirement.HasAllRequirements(),
            MilestoneRequirementType.SpecialMilestone => milestone.Achieved ||
            milestone.SpecialMilestoneRequirement.GetSpecialRequirement().HasAllRequirements(),
            _ => false
        };
    }

    public List<MilestoneDefinition> GetMilestonesForCategory(MilestoneCategory category) {
        return milestones.Where(x => x.Category == category).ToList();
    }

    /// <summary>
    /// Public trigger; if a check is already running, the new coroutine stops at the guard without
    /// doing anything.
    /// </summary>
    public void ProcessSpecificMilestones() {
        StartCoroutine(SpecificMilestoneCheck());
    }

    private IEnumerator SpecificMilestoneCheck() {
        if (_specificMilestonesCoroutineRuning)
            yield break;

        _specificMilestonesCoroutineRuning = true;
        // Cleared as the check starts, so a request made while it runs starts another on a later
        // tick; the guard above keeps the runs apart.
        _shouldTryProcessSpecificMilestoneOnNextTick = false;

        // Filled by the worker task and read only after the task has completed.
        var milestonesToUnlock = new List<MilestoneDefinition>();
        // Only the requirement evaluation runs on a thread-pool task. The coroutine yields one
        // frame at a time until the task completes, so unlocking, toasts and sound happen back on
        // the coroutine.
        var task = Task.Run(() => {
            var milestonesToProgress = milestones.Where(x =>
                x.RequirementType == MilestoneRequirementType.SpecialMilestone && x.IsPossibleToProgress() && !x.Achieved
            );


            milestonesToUnlock = milestonesToProgress
                .Select(milestoneToProgess => new {
                    milestoneToProgess, requirement = milestoneToProgess.SpecialMilestoneRequirement.GetSpecialRequirement()
                })
                .Where(a => a.requirement.HasAllRequirements()).Select(a => a.milestoneToProgess).ToList();
        });
        while (!task.IsCompleted)
            yield return null;

        // Unlocks come first so the tutorial check sees them; the guard is cleared last, which
        // lets the next requested check run.
        milestonesToUnlock.ForEach(UnlockMilestone);
        MonoSingleton<TutorialManager>.Instance.CheckProgress();
        _specificMilestonesCoroutineRuning = false;
    }

    /// <summary>
    /// LINQ First throws InvalidOperationException when no milestone has that special requirement.
    /// </summary>
    public MilestoneDefinition GetSpecialMilestone(SpecialMilestones milestoneType) {
        return milestones.First(x => x.SpecialMilestoneRequirement == milestoneType);
    }

    public void ProcessWorkerMilestones() {
        ProcessMilestonesForType(MilestoneRequirementType.Worker);
    }

    public void ProcessRoadMilestones() {
        ProcessMilestonesForType(MilestoneRequirementType.Road);
    }

    public void ProcessBuildingMilestones() {
        ProcessMilestonesForType(MilestoneRequirementType.Building);
    }

    public void ProcessBuildingResearchMilestones() {
        ProcessMilestonesForType(MilestoneRequirementType.BuildingResearch);
    }

    public void ProcessMaterialResearchMilestones() {
        ProcessMilestonesForType(MilestoneRequirementType.MaterialResearch);
    }

    public void ProcessResourceMilestones() {
        ProcessMilestonesForType(MilestoneRequirementType.Resource);
    }

    public void ProcessStatsKeyMilestones() {
        ProcessMilestonesForType(MilestoneRequirementType.StatsKey);
    }

    /// <summary>
    /// Only milestones of this type that can progress and are not yet achieved are checked, and
    /// each one whose requirement holds is unlocked at once. The flag set afterwards makes the
    /// special-milestone check run on the next tick rather than inside this call.
    /// </summary>
    private void ProcessMilestonesForType(MilestoneRequirementType typeToProgress) {
        foreach (var milestone in milestones.Where(x => x.RequirementType == typeToProgress && x.IsPossibleToProgress() && !x.Achieved))
            if (GetRequirementForType(typeToProgress, milestone).HasAllRequirements())
                UnlockMilestone(milestone);
        //Fire later
        _shouldTryProcessSpecificMilestoneOnNextTick = true;
    }

    /// <summary>
    /// Maps a requirement type to the milestone's matching requirement object; any type without a
    /// case throws ArgumentOutOfRangeException.
    /// </summary>
    private IMilestoneRequirement GetRequirementForType(MilestoneRequirementType typeToProgress, MilestoneDefinition milestone) =>
        typeToProgress switch {
            MilestoneRequirementType.Resource => milestone.ResourceMilestoneRequirement,
            MilestoneRequirementType.Building => milestone.BuildingRequirement,
            MilestoneRequirementType.Worker => milestone.WorkerRequirement,
            MilestoneRequirementType.Road => milestone.RoadRequirement,
            MilestoneRequirementType.SpecialMilestone => milestone.SpecialMilestoneRequirement.GetSpecialRequirement(),
            MilestoneRequirementType.BuildingResearch => milestone.BuildingResearchRequirement,
            MilestoneRequirementType.StatsKey => milestone.StatsKeyRequirement,
            _ => throw new System.ArgumentOutOfRangeException(nameof(typeToProgress), typeToProgress, null)
        };


    /// <summary>
    /// The early return on Achieved means the toast, Steam unlock and sound happen once per
    /// milestone.
    /// </summary>
    public void UnlockMilestone(MilestoneDefinition milestone) {
        if (milestone.Achieved)
            return;

        milestone.Achieved = true;

        // Toast text is the localised title in italics, followed by the localised unlocked
        // message.
        ToastManager.Instance.ShowMilestoneToast(
            "<i>" + LocalisationSystem.GetLocalisedValue(milestone.TitleKey) + "</i> " +
            LocalisationSystem.GetLocalisedValue("toast_milestone_unlocked"), milestone.Icon);

        if (milestone.IsSteamAchievement)
            MonoSingleton<SteamManager>.Instance.UnlockAchievement(milestone.SteamAchievementID);

        SoundManager.Instance.PlayEffect(_unlockAudioClip);
    }

    private void OnDestroy() {
        MonoSingleton<EventManager>.Instance.Tick -= OnTick;
    }

    /// <summary>
    /// Only the TitleKeys of achieved milestones are stored, so unachieved ones leave no trace in
    /// the save.
    /// </summary>
    public object OnSave() {
        var data = new MilestoneSaveData();
        data.completedMilestones = milestones.Where(x => x.Achieved).Select(x => x.TitleKey).ToList();
        return data;
    }

    /// <summary>
    /// Achieved is only ever set to true here, never cleared, so milestones already achieved during
    /// Init stay achieved. A null list is skipped.
    /// </summary>
    public void OnLoad(SaveData saveData) {
        if (!initialized)
            Init();
        //Load all achieved milestones
        saveData.milestones.completedMilestones?.ForEach(x => {
            // Saved keys that match no loaded milestone are ignored.
            var milestone = milestones.FirstOrDefault(y => y.TitleKey == x);
            if (milestone != null)
                milestone.Achieved = true;
        });
    }
}
