/*
 * Met once WorkerManager reports at least Count hired workers. GetProgress caps the current value
 * at Count.
 */
using System;
using RensaTro;
using ModCore;
using UnityEngine;

[Serializable]
public class WorkerMilestoneRequirement : IWorkerMilestoneRequirement
{
    [field: SerializeField] public int Count { get; private set; }

    public WorkerMilestoneRequirement(int count)
    {
        Count = count;
    }

    #region Implementation of IMilestoneRequirement

    public bool HasAllRequirements()
    {
        return WorkerManager.Instance.GetHiredWorkers() >= Count;
    }

    public (int current, int max) GetProgress()
    {
        int current = WorkerManager.Instance.GetHiredWorkers();
        // With Count 5, eight hired workers give (5, 5) and three give (3, 5).
        return (current > Count ? Count : current, Count);
    }

    #endregion

    /// <summary>
    /// Copies Count from any implementation of the interface into this serializable type.
    /// </summary>
    public static WorkerMilestoneRequirement FromIWorkerMilestoneRequirement(IWorkerMilestoneRequirement workerMilestoneRequirement)
    {
        return new WorkerMilestoneRequirement(workerMilestoneRequirement.Count);
    }
}
