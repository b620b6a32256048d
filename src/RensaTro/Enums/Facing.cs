namespace RensaTro.Enums
{
    /// <summary>
    /// A building's turn about the vertical axis in degrees, clockwise seen from above. A quarter
    /// turn (Down, Up) swaps the footprint's width and height; GridObject tells those apart as the
    /// values that are not multiples of 20.
    /// </summary>
    public enum Facing
    {
        NONE = 0,
        NorthWest0 = 0,
        North = 0,
        Right = 0,
        Down = 90,
        Backward = 180,
        Up = 270
    }
}
