/*
 * Singleton that shows or hides a paused-game indicator object on request.
 */
using UnityEngine;

public class PausedGameVisualizer : MonoSingleton<PausedGameVisualizer>
{
    public GameObject indicator;

    public void ShowIndicator()
    {
        indicator.SetActive(true);
    }

    public void HideIndicator()
    {
        indicator.SetActive(false);
    }
}
