/// <summary>
/// Eight humanoid threat kinds, with Bandits as the default zero value.
/// </summary>
public enum HumanoidThreat
{
    Bandits,
    Highwaymen,
    Rebels,
    Insurgents,
    Revolutionaries,
    Pirates,
    Cultists,
    Zealots
}
