/// <summary>
/// Ten monster kinds with default ordinals, Dragon being zero.
/// </summary>
public enum Monster
{
    Dragon,
    Troll,
    Giant,
    Vampire,
    Ghoul,
    Lich,
    Aboleth,
    Behir,
    Gnoll,
    Gorgon,
}
