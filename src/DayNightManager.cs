/*
 * Update moves the clock forward unless paused, wraps it at 1 into a new day, turns the time into
 * a light intensity for the registered modules and switches the registered lights when night
 * begins or ends. OnSave and OnLoad store and restore the year, day and time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RensaTro.SaveSystem;
using UnityEngine;

/// <summary>
/// The day clock: TimeOfDay runs from 0 (midnight) to 1 over TargetDayLength minutes of game time.
/// Each midnight raises DayChanged, and every daysPerYear days also YearChanged. Modules and night
/// lights follow the light intensity, which stays at full day while the day/night option is off.
/// </summary>
public class DayNightManager : MonoSingleton<DayNightManager>, ISaveSystemEntity
{
    public event EventHandler DayChanged;
    public event EventHandler YearChanged;

    [SerializeField] public int TargetDayLength = 5;
    [SerializeField] private int daysPerYear = 30;

    public bool pause;

    public int DayNumber { get; private set; } = 1;
    // A new game starts at six in the morning.
    public float TimeOfDay { get; private set; } = 0.25f;

    private int _year = 1;
    private bool _isNight;
    private readonly List<DayNightModule> _modules = new List<DayNightModule>();
    private readonly List<GameObject> _lights = new List<GameObject>();

    private void Update()
    {
        if (!pause)
        {
            // With TargetDayLength 5, a day lasts 300 seconds of deltaTime, so each second adds
            // about 0.00333.
            TimeOfDay += Time.deltaTime / (TargetDayLength * 60f);
            if (TimeOfDay >= 1f)
            {
                // Subtracting one keeps the overshoot, and at most one day passes per frame.
                TimeOfDay -= 1f;
                NextDay();
            }
        }

        // Cosine curve: 0 at midnight, 1 at noon (TimeOfDay 0.5 gives 0.5 − 0.5·cos π = 1), about
        // 0.5 at 6:00 and 18:00.
        var intensity = MonoSingleton<GameOptionsManager>.Instance.EnableDayNight
            ? 0.5f - 0.5f * Mathf.Cos(TimeOfDay * 2f * Mathf.PI)
            : 1f;
        _modules.ForEach(module => module.UpdateModule(intensity));
        // Runs every frame, but SetNight acts only when the state flips.
        SetNight(intensity < 0.5f);

        if (MonoSingleton<ClockUIManager>.Instance != null)
        {
            UpdateClock();
        }
    }

    public void UpdateClock()
    {
        var format = MonoSingleton<GameOptionsManager>.Instance.UseAmPm ? "h:mm tt" : "HH:mm";
        // The fraction is added as days, so 0.75 gives 18:00, or 6:00 PM with UseAmPm.
        MonoSingleton<ClockUIManager>.Instance.SetClockText(DateTime.MinValue.AddDays(TimeOfDay).ToString(format, CultureInfo.InvariantCulture));
    }

    public void SetHour(int hour)
    {
        // The hour wraps before the division: 30 gives 6, so TimeOfDay becomes 0.25; DayNumber
        // does not change.
        TimeOfDay = hour % 24 / 24f;
    }

    public void AddModule(DayNightModule module)
    {
        _modules.Add(module);
    }

    public void RemoveModule(DayNightModule module)
    {
        _modules.Remove(module);
    }

    public void RegisterLights(List<GameObject> lights)
    {
        _lights.AddRange(lights);
        // New lights take the current state at once, because SetNight only touches lights on a
        // change.
        lights.ForEach(light => light.SetActive(_isNight));
    }

    public void RemoveLights(List<GameObject> lights)
    {
        // Removes every copy of each listed light.
        _lights.RemoveAll(lights.Contains);
    }

    public object OnSave()
    {
        return new DayNightSaveData { Year = _year, Day = DayNumber, TimeOfDay = TimeOfDay };
    }

    public void OnLoad(SaveData saveData)
    {
        _year = saveData.dayNight.Year;
        DayNumber = saveData.dayNight.Day;
        TimeOfDay = saveData.dayNight.TimeOfDay;
    }

    private void NextDay()
    {
        DayNumber++;
        DayChanged?.Invoke(this, EventArgs.Empty);
        // With 30 days per year, the change from day 30 to 31 gives 30 % 30 = 0, so the year goes
        // up; DayChanged is always raised before YearChanged.
        if ((DayNumber - 1) % daysPerYear != 0) return;

        _year++;
        YearChanged?.Invoke(this, EventArgs.Empty);
    }

    private void SetNight(bool isNight)
    {
        if (isNight == _isNight) return;

        _isNight = isNight;
        _lights.ForEach(light => light.SetActive(isNight));
    }
}
