/*
 * Singleton label that SetClockText writes into; at Start it asks DayNightManager to update the
 * clock.
 */
using RensaTro;
using TMPro;
using UnityEngine;

public class ClockUIManager : MonoSingleton<ClockUIManager>
{
    [SerializeField]
    private TMP_Text clockText;

    private void Start()
    {
        MonoSingleton<DayNightManager>.Instance.UpdateClock();
    }

    public void SetClockText(string text)
    {
        clockText.SetText(text);
    }
}
