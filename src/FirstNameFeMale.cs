/// <summary>
/// Worker first names; each name is also its localisation key in lower case.
/// </summary>
public enum FirstNameFeMale
{
    Alice,
    Anna,
    Clara,
    Emma,
    Eva,
    Grace,
    Hannah,
    Ida,
    Julia,
    Laura,
    Lucy,
    Maria,
    Nora,
    Olivia,
    Rose,
    Sarah
}
