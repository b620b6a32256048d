/*
 * Timed task for a marriage proposal. On every time event it lets the base countdown run first and
 * then raises MarriageManager's day-progressed event. On the final update the manager's proposal
 * response, called from Execute, therefore fires before that update's progress event. Only the
 * candidate's name is saved, and loading resolves it back to a definition through the manager.
 */
using System;
using RensaTro;
using Marriage;

namespace Tasks
{
    public class MarriageProposalTask : TimeBasedTask
    {
        private MarriageCandidateDefinition _marriageCandidate;
        
        public MarriageProposalTask(Guid id, TaskTimeUnit timeUnit, int duration, MarriageCandidateDefinition marriageCandidate) : base(id, timeUnit, duration)
        {
            _marriageCandidate = marriageCandidate;
        }

        /// <summary>
        /// Used when rebuilding from a save; the candidate stays unset until OnLoad runs.
        /// </summary>
        public MarriageProposalTask()
        {
        }
        
        protected override void OnUpdate(object sender, EventArgs eventArgs)
        {
            base.OnUpdate(sender, eventArgs);
            MarriageManager.Instance.marriageProposalDayProgressed?.Invoke(this, EventArgs.Empty);
        }

        protected override void Execute()
        {
            MarriageManager.Instance.marriageProposalResponse(this, EventArgs.Empty);
        }

        public override object[] OnSave()
        {
            return new object[]
            {
                _marriageCandidate.candidateName
            };
        }

        public override void OnLoad(object[] parameters)
        {
            // parameters[0] is the name written by OnSave, so the candidate must still be known to
            // the manager under that name.
            _marriageCandidate = MarriageManager.Instance.GetMarriageCandidate((string)parameters[0]);
        }
    }
}
