/*
 * Serialisable snapshot of MarriageManager state. It keeps the pending task's id, candidate name
 * and item, and turns the two result dictionaries into plain lists of their values. The keys are
 * dropped because each result already carries its faction and candidate name, which OnLoad uses to
 * rebuild them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Enums;
using RensaTro.Items;

namespace Marriage
{
    public class MarriageSaveData
    {
        public Guid taskId;
        public string currentCandidateName;
        public ResourceBase currentProposalItem;

        public List<MarriageResult> lastResultsForFactions;
        public List<List<MarriageResult>> marriageResults;

        public MarriageSaveData()
        { }
            
        public MarriageSaveData(Guid? taskId, string candidateName, ResourceBase item, Dictionary<Faction, MarriageResult> lastResults, Dictionary<string, List<MarriageResult>> results)
        {
            // Without a task, taskId stays at Guid.Empty, the default for Guid.
            if (taskId.HasValue)
                this.taskId = taskId.Value;
            currentCandidateName = candidateName;
            currentProposalItem = item;
            lastResultsForFactions = lastResults.Values.ToList();
            marriageResults = results.Values.ToList();
        }
    }
}
