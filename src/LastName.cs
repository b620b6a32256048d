/// <summary>
/// Worker last names; each name is also its localisation key in lower case.
/// </summary>
public enum LastName
{
    Baker,
    Carter,
    Cooper,
    Fisher,
    Hill,
    Miller,
    Porter,
    Smith,
    Turner,
    Walker
}
