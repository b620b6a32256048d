/// <summary>
/// Whether an input counts while held, on release, or on press.
/// </summary>
public enum InputActionType
{
    Button,
    ButtonUp,
    ButtonDown
}
