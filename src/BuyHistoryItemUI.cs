/*
 * Fills one row of the marketplace history list from a BuyHistoryItem. It looks up the resource's
 * localised name and sprite, then shows the trade type label, the quantity and a signed gold
 * amount: a Sell row shows "+" in sellColor, and every other type shows "-" in buyColor.
 */
using RensaTro.Enums;
using RensaTro.Items;

using System.Linq;
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class BuyHistoryItemUI : MonoBehaviour
{
	[SerializeField] private TMP_Text typeText;
	[SerializeField] private TMP_Text resourceText;
	[SerializeField] private TMP_Text quantityText;
	[SerializeField] private TMP_Text priceText;
	[SerializeField] private Image icon;

	[SerializeField] private Color sellColor;
	[SerializeField] private Color buyColor;
	private ResourceKeys keys;

	public void Init(BuyHistoryItem historyItem)
	{
		// The name and sprite come from the resource's first material type id; if that list is
		// empty, FirstOrDefault passes the default id instead.
		keys = historyItem.ResourceDef.GetResourceKey(historyItem.ResourceDef.MaterialItemTypeIds.FirstOrDefault());

		// The label key is built from the lowercased enum name, so BuyHistoryType.Sell looks up
		// "lbl_marketplace_history_sell".
		typeText.text = LocalisationSystem.GetLocalisedValue($"lbl_marketplace_history_{historyItem.Type.ToString().ToLower()}");
		resourceText.text = keys.Localised;
		quantityText.text = historyItem.Quantity.ToString();
		if (historyItem.Type == BuyHistoryType.Sell)
		{
			priceText.color = sellColor;
			// "<sprite=0>" is a TextMeshPro tag that draws the first sprite of the text's sprite
			// asset in front of the amount.
			priceText.text = "<sprite=0>+" + historyItem.GoldCost.ToString();
		} else
		{
			priceText.color = buyColor;
			priceText.text = "<sprite=0>-" + historyItem.GoldCost.ToString();
		}

		//This will be the item image
		icon.sprite = keys.Sprite;
	}
}
