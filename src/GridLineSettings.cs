/// <summary>
/// Three grid line display modes, with DISABLED as the default zero value.
/// </summary>
public enum GridLineSettings
{
    DISABLED,
    AUTO,
    PERMANENT
}
