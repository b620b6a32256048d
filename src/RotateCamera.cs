/*
 * Requirement met once the main camera's parent CameraController reports rotation; progress is
 * fixed at (0, -1).
 */
using System.Timers;
using RensaTro;
using ModCore;
using UnityEngine;

public class RotateCamera : IEfficiencyMilestoneRequirement {
    public bool HasAllRequirements() {
        return Camera.main.GetComponentInParent<CameraController>().HasRotated;
    }

    public (int, int) GetProgress() {
        return (0, -1);
    }
}
