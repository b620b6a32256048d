/// <summary>
/// Four toast kinds, with INFO as the default zero value.
/// </summary>
public enum ToastType
{
    INFO,
    DANGER,
    WARNING,
    MILESTONE,
}
