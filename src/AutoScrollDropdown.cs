/*
 * On click, moves the open dropdown list's vertical scrollbar to the position of the selected
 * option.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

public class AutoScrollDropdown : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private TMP_Dropdown target = default;

    public void OnPointerClick(PointerEventData view)
    {
        if (!target.GetComponentInChildren<Scrollbar>() || !target.IsActive() || !target.IsInteractable()) return;

        var scroll = GetComponentInChildren<ScrollRect>()?.verticalScrollbar;

        if (target.options.Count <= 1 || scroll == null) return;

        // For example, with 5 options and value 1 this gives 1/4 = 0.25, so the scrollbar gets
        // 0.75. The first option gives 1, and the last is floored at 0.001.
        var val = target.value / ((float)target.options.Count - 1);
        scroll.value = Mathf.Max(0.001f, 1 - val);
    }
}
