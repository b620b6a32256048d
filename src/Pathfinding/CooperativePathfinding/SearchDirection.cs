/*
 * Four compass directions plus None, the default zero value.
 */
namespace Pathfinding.CooperativePathfinding
{
    public enum SearchDirection
    {
        None,
        West,
        East,
        North,
        South
    }
}
