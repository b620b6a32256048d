/*
 * Shows one milestone in the tree with its icon, a Steam marker when it is an achievement, and the
 * unlocked or locked colour on both the icon and the slot background. Hovering opens the milestone
 * tooltip after half a second, and leaving the slot or destroying it hides all tooltips.
 */
using RensaTro.UI.Tooltip;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MilestoneUISlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public MilestoneDefinition milestone;
    public Image icon;
    public GameObject steamLogo;
    public Color unlockedColor;
    public Color lockedColor;

    /// <summary>
    /// Static, so only the most recent hover's pending call is kept across all slots, and exiting
    /// any slot cancels that one.
    /// </summary>
    private static LTDescr delay;

    public void Init(MilestoneDefinition milestone) {
        this.milestone = milestone;
        icon.sprite = milestone.Icon;
        steamLogo.SetActive(milestone.IsSteamAchievement);

        if (milestone.Achieved) {
            icon.color = unlockedColor;
            GetComponent<Image>().color = unlockedColor;
        } else {
            icon.color = lockedColor;
            GetComponent<Image>().color = lockedColor;
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        // Ignoring time scale keeps the 0.5 second delay running while the game's time scale is
        // changed, including zero.
        delay = LeanTween.delayedCall(0.5f, () => TooltipManager.ShowMilestoneTooltip(milestone)).setIgnoreTimeScale(true);
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (delay != null)
            LeanTween.cancel(delay.uniqueId);
        if (this.gameObject != false)
            TooltipManager.HideAll();
    }

    private void OnDestroy() {
        if (gameObject != null)
            TooltipManager.HideAll();
    }
}
