/*
 * Requirement met once the main camera's parent CameraController reports movement; progress is
 * fixed at (0, -1).
 */
using System.Timers;
using RensaTro;
using ModCore;
using UnityEngine;

public class MoveCamera : IEfficiencyMilestoneRequirement {
    public bool HasAllRequirements() {
        return Camera.main.GetComponentInParent<CameraController>().HasMoved;
    }

    public (int, int) GetProgress() {
        return (0, -1);
    }
}
