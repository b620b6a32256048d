/// <summary>
/// Worker first names; each name is also its localisation key in lower case.
/// </summary>
public enum FirstNameMale
{
    Adam,
    Ben,
    Carl,
    David,
    Edward,
    Frank,
    George,
    Henry,
    Jack,
    Leo,
    Martin,
    Oscar,
    Paul,
    Peter,
    Robert,
    Thomas
}
