using System.Collections;
using RensaTro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows a localised header and content tooltip once the pointer has stayed over this UI element
/// for half a second of unscaled time. Because the wait uses unscaled time, it still runs when
/// Time.timeScale is zero. Entering starts the delay coroutine. Leaving or disabling stops that
/// coroutine, and leaving also hides every tooltip.
/// </summary>
public class LocalizedTextTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Coroutine _delay;
    public LocalisedString header;
    public LocalisedString content;
    public void OnPointerEnter(PointerEventData eventData)
    {
        _delay = StartCoroutine(ShowTooltip());
    }

    private IEnumerator ShowTooltip()
    {
        yield return WaitForUnscaledSeconds(.5f);
        if (string.IsNullOrWhiteSpace(content.key))
        {
            // With no content key set, the key is built from the header key plus "_tooltip" and
            // written back to the field, so later hovers take the else branch.
            content.key = header.key + "_tooltip";
            RensaTro.UI.Tooltip.TooltipManager.ShowTooltipText(content.value, header.value);
        }
        else
        {
            RensaTro.UI.Tooltip.TooltipManager.ShowTooltipText(content.value, header.value);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_delay != null)
        {
            StopCoroutine(_delay);
        }

        if (gameObject)
        {
            RensaTro.UI.Tooltip.TooltipManager.HideAll();
        }

    }

    private IEnumerator WaitForUnscaledSeconds(float dur)
    {
        // Adds up unscaled frame deltas instead of using WaitForSeconds, which follows
        // Time.timeScale.
        for (var cur = 0f; cur < dur; cur += Time.unscaledDeltaTime)
            yield return null;
    }

    private void OnDisable()
    {
        if (_delay != null)
        {
            StopCoroutine(_delay);
        }
    }
}
