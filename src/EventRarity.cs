/// <summary>
/// Four rarity levels, ordered from Common (0) to VeryRare (3).
/// </summary>
public enum EventRarity
{
    Common,
    Uncommon,
    Rare,
    VeryRare
}
