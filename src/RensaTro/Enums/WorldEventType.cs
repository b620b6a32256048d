/*
 * Kinds of world event, numbered 0, 1 and 2 in declaration order.
 */
namespace RensaTro.Enums
{
    public enum WorldEventType
    {
        Drunk,
        ResourceMetalPriceDrop,
        RumourMonsterLocation
    }
}
