/// <summary>
/// Six interests, numbered from 0 in the listed order.
/// </summary>
public enum InterestsType
{
    Cooking,
    Fishing,
    Gardening,
    Music,
    Reading,
    Woodcarving
}
