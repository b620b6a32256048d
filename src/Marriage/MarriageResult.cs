/*
 * Records one proposal outcome: who was asked, for which faction, with which item, and how it
 * went.
 */
using RensaTro.Enums;
using RensaTro.Items;

namespace Marriage
{
    public class MarriageResult
    {
        public string candidateName;
        public Faction faction;
        public ResourceBase proposalItem;

        public MarriageSuccess marriageSuccess;


        /// <summary>
        /// Leaves every field at its default; the four-argument constructor fills them all.
        /// </summary>
        public MarriageResult() 
        { }

        public MarriageResult(string candidateName, Faction faction, ResourceBase proposalItem, MarriageSuccess marriageSuccess)
        {
            this.candidateName = candidateName;
            this.faction = faction;
            this.marriageSuccess = marriageSuccess;
            this.proposalItem = proposalItem;
        }
    }
}
