namespace ModCore
{
    /// <summary>
    /// Factions want an item more the higher its value, so the harder tiers come last.
    /// </summary>
    public enum DifficultyToCreate
    {
        None,
        Unobtainable,
        NotPurchasable,
        ULTRA,
        NumberOfVariants
    }
}
