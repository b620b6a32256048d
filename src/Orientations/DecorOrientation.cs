/*
 * Wall piece shapes: straight, T, L, cross, end and standalone.
 */
namespace Orientations
{
    public enum DecorOrientation
    {
        StraightWall,
        TWall,
        LWall,
        CrossWall,
        EndWall,
        StandaloneWall
    }
}
