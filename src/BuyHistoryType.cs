/// <summary>
/// Four trade history kinds, with Buy as the default zero value.
/// </summary>
public enum BuyHistoryType
{
    Buy,
    Sell,
    BuyOrder,
    BuySell
}
