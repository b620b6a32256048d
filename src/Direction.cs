/// <summary>
/// Six direction values, in declaration order starting at foreward.
/// </summary>
public enum Direction
{
    foreward, right, backwards, left, up, down
}
