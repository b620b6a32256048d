namespace ModCore
{
    /// <summary>
    /// Factions want an item more the higher its value, so the rarer tiers come last.
    /// </summary>
    public enum RarityTier
    {
        None,
        Unobtainable,
        Common,
        Legendary,
        SACRED
    }
}
