/*
 * Tints the skybox sky and ground colors from two gradients sampled at the given day-night
 * intensity.
 */
using UnityEngine;

public class SkyboxModule : DayNightModule
{
    [SerializeField] private Gradient skyColor;
    [SerializeField] private Gradient horizonColor;
public override void UpdateModule(float intensity)
    {
        RenderSettings.skybox.SetColor("_SkyTint", skyColor.Evaluate(intensity));
        RenderSettings.skybox.SetColor("_GroundColor", horizonColor.Evaluate(intensity));
    }
}
