/// <summary>
/// Five UI element identifiers, with SIDEBAR as the default zero value.
/// </summary>
public enum UIElement
{
    SIDEBAR,
    GLOBAL_RESOURCES,
    MINIMAP,
    TYTORIAL,
    TYTORIAL_HIDDEN
}
