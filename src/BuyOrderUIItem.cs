/*
 * Shows one buy order row: its name, a price total, its maximum quantity, the ticks it needs and a
 * paused marker. The edit and delete buttons are public so the list that owns the row can wire
 * them.
 */
using Economy;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyOrderUIItem : MonoBehaviour
{
    [SerializeField]
    private TMP_Text buyOrderName;
    [SerializeField]
    private TMP_Text goldCost;
    [SerializeField]
    private TMP_Text maxQuantity;
    [SerializeField]
    private TMP_Text ticksNeeded;
    [SerializeField]
    private GameObject isPaused;
    [SerializeField]
    public Button editButton;
    [SerializeField]
    public Button deleteButton;

    public void SetBuyOrder(BuyOrder order)
    {
        this.buyOrderName.text = order.Name;
        // The total adds the buy price of one unit of each order item. For example, two items
        // priced 5 and 8 show 13.
        this.goldCost.text = $"<sprite=0>{order.OrderItems.Sum(x => EconomyService.Instance.CalculateBuyPriceForItem(x.InnerResource, 1))}";
        this.maxQuantity.text = $"{order.MaxQuantity}";
        this.ticksNeeded.text = $"{order.TicksRequired}";
        // The paused marker is visible only while the order is inactive.
        this.isPaused.SetActive(!order.Active);
    }
}
