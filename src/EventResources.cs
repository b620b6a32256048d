/// <summary>
/// Four event resource values with default ordinals 0 through 3.
/// </summary>
public enum EventResources
{
    Stone,
    Coal,
    Leather,
    String
}
