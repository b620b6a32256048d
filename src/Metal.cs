/// <summary>
/// Seven metal kinds with default ordinals, Iron being zero.
/// </summary>
public enum Metal
{
    Iron,
    Copper,
    Tin,
    Silver,
    Gold,
    Platinum,
    Titanium
}
