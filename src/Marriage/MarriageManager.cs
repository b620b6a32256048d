/*
 * Runs one marriage proposal at a time and keeps a history of outcomes. Starting a proposal stores
 * the candidate and item and creates a timed task sized in days, or in ticks for debug. Whenever
 * marriageProposalResponse is raised, the outcome is rolled from the item's sell price and the
 * candidate's modifiers. The faction score is then adjusted, the result is stored per candidate
 * and as the faction's latest, the courting state is cleared, and listeners and a toast are
 * notified. Saving flattens these dictionaries into lists, and loading rebuilds them from each
 * result's own faction and candidate name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.SaveSystem;
using Tasks;
using UnityEngine;

namespace Marriage
{
    public class MarriageManager : MonoSingleton<MarriageManager>, ISaveSystemEntity
    {
        public MarriageCandidateDefinition currentCandidate;
        public ResourceBase currentProposalItem;

        /// <summary>
        /// Holds only the newest result per faction, overwritten on each response and removable
        /// through ClearLastResultForFaction.
        /// </summary>
        private Dictionary<Faction, MarriageResult> _lastResultForFaction = new Dictionary<Faction, MarriageResult>();
        /// <summary>
        /// Keyed by candidate name; each list keeps every result for that candidate in the order
        /// the results arrived.
        /// </summary>
        private Dictionary<string, List<MarriageResult>> _marriageResults = new Dictionary<string, List<MarriageResult>>();

        private System.Random _random;
        private MarriageProposalTask _task;

        public EventHandler marriageProposalResponse;
        public EventHandler<MarriageResult> marriageResultReady;

        public EventHandler marriageProposalDayProgressed;
        
        /// <summary>
        /// Courting is judged from currentCandidate alone, which StartMarriageProposal sets and
        /// ReceiveResponse clears.
        /// </summary>
        public bool IsCourting()
        {
            return !(currentCandidate is null);
        }

        /// <summary>
        /// Reads unlock state from UnlockablesManager, not the candidate asset's Married property.
        /// </summary>
        public bool IsMarried(string candidate)
        {
            return MonoSingleton<UnlockablesManager>.Instance.HasUnlockedMarriage(candidate);
        }
        
        /// <summary>
        /// Returns 0 when no proposal is pending; otherwise the days or ticks still left on the
        /// proposal task.
        /// </summary>
        public int DurationForResponse()
        {
            if (!IsCourting())
                return 0;
            
            return _task.DurationLeft;
        }
        
        public MarriageCandidateDefinition GetMarriageCandidate(string candidateName)
        {
            return MonoSingleton<UnlockablesManager>.Instance.GetMarriageCandidate(candidateName);
        }
        
        public IEnumerable<MarriageCandidateDefinition> GetMarriageCandidates(Faction faction)
        {
            return MonoSingleton<UnlockablesManager>.Instance.GetMarriageCandidates(faction);
        }
        

        void Start()
        {
            // Seeds from the hash of the game's Seed option, or from a fixed string's hash when
            // there is no seed, so rolls follow the seed.
            _random = new System.Random(MonoSingleton<GameOptionsManager>.Instance.Options.Seed?.GetHashCode() ?? "BMG".GetHashCode());
            
            // Subscribing here means any later raise of marriageProposalResponse resolves the
            // current proposal.
            marriageProposalResponse += ReceiveResponse;
        }

        void OnDestroy()
        {
            marriageProposalResponse -= ReceiveResponse;
        }

        /// <summary>
        /// A missing candidate gets a fresh empty list that is not stored, while a known candidate
        /// gets the stored list itself, so changes made by callers alter the history.
        /// </summary>
        public List<MarriageResult> GetMarriageResultsForCandidate(string candidateName)
        {
            if (!_marriageResults.ContainsKey(candidateName))
                return new List<MarriageResult>();

            return _marriageResults[candidateName];
        }

        public MarriageResult GetLastMarriageResultForCandidate(string candidateName)
        {
            return GetMarriageResultsForCandidate(candidateName).LastOrDefault();
        }

        public MarriageResult GetLastResultForFaction(Faction faction)
        {
            if (!_lastResultForFaction.ContainsKey(faction))
                return null;

            return _lastResultForFaction[faction];
        }

        public void ClearLastResultForFaction(Faction faction)
        {
            _lastResultForFaction.Remove(faction);
        }

        /// <summary>
        /// Any value other than Successful or SmallFailure falls through to the large-failure text.
        /// </summary>
        public string GetFeedbackForCandidate(MarriageResult result)
        {
            var candidate = GetMarriageCandidate(result.candidateName);

            switch (result.marriageSuccess)
            {
                case MarriageSuccess.Successful:
                    return candidate.feedbackIfSuccessful;

                case MarriageSuccess.SmallFailure:
                    return candidate.feedbackIfSmallFailure;

                case MarriageSuccess.LargeFailure:
                default:
                    return candidate.feedbackIfLargeFailure;
            }
        }

        /// <summary>
        /// Does nothing while a proposal is pending or when either argument is null, so a second
        /// proposal cannot replace the first. The task length is the faction's shipment time in
        /// days.
        /// </summary>
        public void StartMarriageProposal(string candidateName, ResourceBase item)
        {
            if (IsCourting())
                return;

            if (candidateName == null)
                return;

            if (item == null)
                return;

            this.currentCandidate = MonoSingleton<UnlockablesManager>.Instance.GetMarriageCandidate(candidateName);
            this.currentProposalItem = item;
            
            var daysForShipments = MonoSingleton<FactionManager>.Instance.GetDaysForShipments(currentCandidate.faction);
            
            _task = new MarriageProposalTask(Guid.NewGuid(), TaskTimeUnit.Day, daysForShipments, currentCandidate);
        }
        
        public void StartDebugMarriageProposal(string candidateName, ResourceBase item)
        {
            if (IsCourting())
                return;

            if (candidateName == null)
                return;

            if (item == null)
                return;

            this.currentCandidate = MonoSingleton<UnlockablesManager>.Instance.GetMarriageCandidate(candidateName);
            this.currentProposalItem = item;
            
            // Same setup as StartMarriageProposal, but the task lasts 10 ticks instead of the
            // faction's shipment days.
            _task = new MarriageProposalTask(Guid.NewGuid(), TaskTimeUnit.Tick, 10, currentCandidate);
        }

        private void ReceiveResponse(object sender, EventArgs args)
        {
            // A response with no stored candidate or item produces no result, score change or
            // event; it only resets both fields.
            if (currentCandidate == null || currentProposalItem == null)
            {
                currentCandidate = null;
                currentProposalItem = null;
                return;
            }

            var successful = IsProposalSuccess();
            var result = new MarriageResult(currentCandidate.candidateName, currentCandidate.faction, currentProposalItem, successful);

            switch (result.marriageSuccess)
            {
                case MarriageSuccess.Successful:
                    MonoSingleton<UnlockablesManager>.Instance.UnlockMarriage(currentCandidate.candidateName);
                    // The faction score changes by the candidate's configured amount; the failure
                    // amounts are negative, so they lower it.
                    MonoSingleton<FactionManager>.Instance.IncreaseFactionScore(result.faction, currentCandidate.factionScoreBonusIfSuccessful);
                    break;

                case MarriageSuccess.SmallFailure:
                    MonoSingleton<FactionManager>.Instance.IncreaseFactionScore(result.faction, currentCandidate.factionScoreCostIfSmallFailure);
                    break;

                case MarriageSuccess.LargeFailure:
                    MonoSingleton<FactionManager>.Instance.IncreaseFactionScore(result.faction, currentCandidate.factionScoreCostIfLargeFailure);
                    break;
            }

            AddResultToHistory(result);

            if (_lastResultForFaction.ContainsKey(result.faction))
                _lastResultForFaction[result.faction] = result;

            else
                _lastResultForFaction.Add(result.faction, result);

            // The state is cleared before marriageResultReady is raised, so handlers already see
            // IsCourting() as false and can start a new proposal.
            currentCandidate = null;
            currentProposalItem = null;

            _task = null;

            marriageResultReady?.Invoke(this, result);

            ToastManager.Instance.ShowToast(ToastType.WARNING, LocalisationSystem.GetLocalisedValue("toast_info_marriage_response_received") + " " + result.candidateName.Translate(), 10f);
        }

        private void AddResultToHistory(MarriageResult result)
        {
            if (_marriageResults.ContainsKey(result.candidateName))
            {
                _marriageResults[result.candidateName].Add(result);
                return;
            }

            _marriageResults.Add(result.candidateName, new List<MarriageResult> { result });
        }

        /// <summary>
        /// Worked example: sell price 100, item modifier 1.25, material and faction modifiers 1,
        /// minimum 100. The total value is 125, chance is 12.5, and the threshold is max(5, 67.5) =
        /// 67.5. Rolls 0..67 give SmallFailure and rolls 68..99 give Successful, a 32% success
        /// rate. A total below the minimum is always LargeFailure. From 7.5 times the minimum
        /// upward, the threshold stays at 5, so rolls 0..5 still fail.
        /// </summary>
        private MarriageSuccess IsProposalSuccess()
        {
            var itemModifier = currentCandidate.GetItemModifier(currentProposalItem.ItemTypeId);
            // Only the first material id counts; with no materials, FirstOrDefault supplies the
            // element type's default.
            var materialModifier = currentCandidate.GetMaterialModifier(currentProposalItem.MaterialItemTypeIds.FirstOrDefault());

            var normalisedScore = MonoSingleton<FactionManager>.Instance.GetNormalizedFactionScore(currentCandidate.faction);
            var factionModifier = currentCandidate.GetFactionModifier(normalisedScore);

            var totalValue = MonoSingleton<Economy.EconomyService>.Instance.CalculateSellPriceForItem(currentProposalItem, 1) * itemModifier * materialModifier * factionModifier;

            if (totalValue < currentCandidate.GetMinimumSellPrice()) return MarriageSuccess.LargeFailure;

            var chance = (totalValue / currentCandidate.GetMinimumSellPrice()) * 10;
            var roll = _random.Next(0, 100);

            var result = Math.Max(5, 80 - chance);

            // fail is less sad
            if (roll <= result) return MarriageSuccess.SmallFailure;

            // yay
            return MarriageSuccess.Successful;
        }
        #region [SAVE & LOAD]

        /// <summary>
        /// A null task id is passed through, and MarriageSaveData then leaves taskId at its
        /// default.
        /// </summary>
        public object OnSave()
        {
            return new MarriageSaveData(
                _task?.Id,
                currentCandidate?.candidateName,
                currentProposalItem,
                _lastResultForFaction,
                _marriageResults
            );
        }

        /// <summary>
        /// Old saves without marriage data keep the current state. Otherwise the pending task is
        /// looked up by id, and the candidate is found again by name.
        /// </summary>
        public void OnLoad(SaveData saveData)
        {
            if (saveData.marriageSaveData == null)
                return;

            _task = (MarriageProposalTask)MonoSingleton<TimeBasedTaskManager>.Instance.GetTask(saveData.marriageSaveData.taskId);
            currentCandidate = MonoSingleton<UnlockablesManager>.Instance.GetMarriageCandidate(saveData.marriageSaveData.currentCandidateName);
            currentProposalItem = saveData.marriageSaveData.currentProposalItem;

            _lastResultForFaction = saveData.marriageSaveData.lastResultsForFactions.ToDictionary(x => x.faction, x => x);
            // Each list is rekeyed by its first entry's candidate name. This matches the saved key
            // because AddResultToHistory only creates non-empty lists whose entries share one
            // name.
            _marriageResults = saveData.marriageSaveData.marriageResults.ToDictionary(x => x.FirstOrDefault()?.candidateName, x => x);
        }

        #endregion
      }
}
