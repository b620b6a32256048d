/*
 * Base for day-night components: each one registers with a DayNightManager on the same GameObject
 * while enabled, removes itself when disabled, and implements UpdateModule with an intensity
 * value.
 */
using RensaTro;
using UnityEngine;

public abstract class DayNightModule : MonoBehaviour
{
    protected DayNightManager dayNightManager;
    private void OnEnable()
    {
        dayNightManager = GetComponent<DayNightManager>();
        if (!(dayNightManager is null))
        {
            dayNightManager.AddModule(this);
        }
    }
    private void OnDisable()
    {
        if (!(dayNightManager is null))
        {
            dayNightManager.RemoveModule(this);
        }
    }
    public abstract void UpdateModule(float intensity);
}
