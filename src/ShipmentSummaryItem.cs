/*
 * Fills one summary row with the resource's icon and localised name, keyed by its first material
 * id, and a price line of count times offered price; for example, 3 at 10 reads "3x10=30" with
 * currency sprites.
 */
using System.Linq;
using RensaTro.Enums;
using RensaTro.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShipmentSummaryItem : MonoBehaviour
{
    [SerializeField]
    private Image _icon;
    
    [SerializeField]
    private TMP_Text _name;

    [SerializeField]
    private TMP_Text _dayPrice;
    
    [SerializeField]
    private TMP_Text _price;

    public void Init(MarketOrder order)
    {
        var keys = order.InnerResource.GetResourceKey(order.InnerResource.MaterialItemTypeIds.FirstOrDefault());
        _icon.sprite = keys.Sprite;
        _name.text = keys.Localised;
        _price.SetText($"{order.Count}x{order.OfferedPrice}<sprite=0>={order.Count*order.OfferedPrice}<sprite=0>");
    }
}
