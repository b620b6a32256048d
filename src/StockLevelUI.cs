/*
 * Sets the stock-level icon and tooltip for a store resource, based on the stock level
 * FactionManager reports.
 */
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Responsible for the Faction Store Page to set the proper stock level sprite for items.
/// </summary>
public class StockLevelUI : MonoBehaviour
{
    [SerializeField] private Image stockLevel;
    [SerializeField] private TextTooltipTrigger tooltipTrigger;
    [SerializeField] private Sprite lowStock;
    [SerializeField] private Sprite normalStock;
    [SerializeField] private Sprite highStock;

    public void Init(ResourceBase resource, Faction faction)
    {
        // The header is the same for every band, and only the tooltip content changes.
        tooltipTrigger.header = LocalisationSystem.GetLocalisedValue("lbl_game_harbor_stock");

        float stockLevelRaw = MonoSingleton<FactionManager>.Instance.GetStockLevel(resource, faction);

        // Up to 0.33 is low, up to 0.66 is medium, and anything above that is high. So 0.5 shows
        // medium, and exactly 0.33 still counts as low.
        if (stockLevelRaw <= 0.33f)
        {
            stockLevel.sprite = lowStock;
            tooltipTrigger.content = LocalisationSystem.GetLocalisedValue("lbl_game_harbor_stock_low");
        }
        else if (stockLevelRaw <= 0.66f)
        {
            stockLevel.sprite = normalStock;
            tooltipTrigger.content = LocalisationSystem.GetLocalisedValue("lbl_game_harbor_stock_medium");
        }
        else
        {
            stockLevel.sprite = highStock;
            tooltipTrigger.content = LocalisationSystem.GetLocalisedValue("lbl_game_harbor_stock_high");
        }
    }
}
