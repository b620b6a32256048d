/*
 * Sets the price-expectation icon and tooltip for a store resource, based on the expectation value
 * FactionManager returns.
 */
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Responsible for the Faction Store Page to set the proper price expectation sprite for items.
/// </summary>
public class PriceExpectationUI : MonoBehaviour
{
    [SerializeField] private Image priceExpectation;
    [SerializeField] private TextTooltipTrigger tooltipTrigger;
    [SerializeField] private Sprite priceRising;
    [SerializeField] private Sprite priceStagnating;
    [SerializeField] private Sprite priceFalling;

    public void Init(ResourceBase resource, Faction? faction)
    {
        tooltipTrigger.header = LocalisationSystem.GetLocalisedValue("lbl_game_harbor_expectation");

        // The faction may be null and is passed on unchanged.
        var stockLevelRaw = MonoSingleton<FactionManager>.Instance.GetPriceExpectation(resource, faction);

        // A value of -1 or lower shows rising, a value above -1 up to 0 shows stagnating, and
        // anything above 0 shows falling. So -1 gives rising, 0 gives stagnating and 1 gives
        // falling.
        if (stockLevelRaw <= -1)
        {
            priceExpectation.sprite = priceRising;
            tooltipTrigger.content = LocalisationSystem.GetLocalisedValue("lbl_game_harbor_expectation_rising");
        }
        else if (stockLevelRaw <= 0)
        {
            priceExpectation.sprite = priceStagnating;
            tooltipTrigger.content = LocalisationSystem.GetLocalisedValue("lbl_game_harbor_expectation_same");
        }
        else
        {
            priceExpectation.sprite = priceFalling;
            tooltipTrigger.content = LocalisationSystem.GetLocalisedValue("lbl_game_harbor_expectation_dropping");
        }
    }
}
