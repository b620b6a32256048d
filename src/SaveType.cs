/// <summary>
/// What made a save; auto and quick saves carry the type in their file name.
/// </summary>
public enum SaveType
{
    Manual,
    AutoSave,
    QuickSave,
    // The same save as Manual: a file name without a type reads back as Manual, and the load list
    // shows the save's own name for UserDefined.
    UserDefined = Manual,
}
