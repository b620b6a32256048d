using UnityEngine;

public class MoonModule : DayNightModule
{
    [SerializeField] private Light moon;
    [SerializeField] private Gradient moonColor;
    [SerializeField] private float baseIntensity;
public override void UpdateModule(float intensity)
    {
        // The moon uses the inverse of intensity: intensity 1 samples the gradient at 0, and
        // intensity 0 samples it at 1.
        moon.color = moonColor.Evaluate(1 - intensity);
        // For example, with baseIntensity 0.5: at intensity 0 the light is 0.53, and at intensity
        // 1 it is 0.03.
        moon.intensity = ((1 - intensity) * baseIntensity) + 0.03f; //Small buffer of light so it stays visible throughout daynight
    }
}
