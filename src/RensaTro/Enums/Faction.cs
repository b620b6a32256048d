namespace RensaTro.Enums
{
    /// <summary>
    /// Values run 0, 1, 2...: the faction store casts a dropdown index straight to a Faction.
    /// </summary>
    public enum Faction
    {
        North,
        East,
        South,
        West
    }
}
