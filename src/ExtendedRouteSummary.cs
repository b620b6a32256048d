/*
 * Extends the base route summary with a route's run count and its paused state, then hands the
 * route to the base class for the rest of the summary.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Route summary extended with UI for Amount of Runs feature.
/// </summary>
public class ExtendedRouteSummary : RensaTro.RouteSummary
{
    [SerializeField] private TMP_Text runsText;
    [SerializeField] private Image pausedVisualizer;
    [SerializeField] private Sprite pausedSprite;
    [SerializeField] private Sprite unpausedSprite;
    public void Initialize(Route route, Guid buildingId)
    {
        // A run count of 0 is shown as ∞, and any other value as its number, so 5 becomes "5".
        string amount = route.AmountOfRuns == 0 ? "∞" : $"{route.AmountOfRuns}";
        runsText.SetText(amount);

        pausedVisualizer.sprite = route.Paused ? pausedSprite : unpausedSprite;

        base.Initialize(route, buildingId);
    }

    /// <summary>
    /// Refreshes the same two visuals as Initialize, then lets the base class update.
    /// </summary>
    public void UpdateVisuals(Route route, Guid buildingId)
    {
        string amount = route.AmountOfRuns == 0 ? "∞" : $"{route.AmountOfRuns}";
        runsText.SetText(amount);

        pausedVisualizer.sprite = route.Paused ? pausedSprite : unpausedSprite;

        base.UpdateVisuals(route, buildingId);
    }
}
