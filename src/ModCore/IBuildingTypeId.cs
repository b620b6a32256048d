/*
 * Declares a read-only long id naming a building type.
 */
namespace ModCore
{
    public interface IBuildingTypeId
    {
        long BuildingTypeId { get; }
    }
}
