/// <summary>
/// Three store groupings, metals first as zero, then non-metals and special items.
/// </summary>
public enum StoreCategory
{
    STORE_METALS,
    STORE_NON_METALS,
    STORE_SPECIAL_ITEMS
}
