/// <summary>
/// Four wood kinds with default ordinals, Oak being zero.
/// </summary>
public enum Wood
{
    Oak,
    Birch,
    Cedar,
    Mahogany
}
