/// <summary>
/// Six named locations, with Lindow as ordinal zero.
/// </summary>
public enum Location
{
    Lindow,
    Haemoor,
    Grimrane,
    Brandeep,
    Morburn,
    Maelstor
}
