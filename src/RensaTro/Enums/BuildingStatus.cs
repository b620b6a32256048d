/*
 * Enumerates four building status values: Idle, Processing, WORKING and INPROGRESS.
 */
namespace RensaTro.Enums
{
    public enum BuildingStatus
    {
        Idle,
        Processing,
        WORKING,
        INPROGRESS
    }
}
