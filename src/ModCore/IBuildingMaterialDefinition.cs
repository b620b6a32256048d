/*
 * Declares an interface in ModCore that asks no members of the types implementing it.
 */
namespace ModCore
{
    public interface IBuildingMaterialDefinition
    {
    }
}
