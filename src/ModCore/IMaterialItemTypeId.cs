/*
 * Declares a read-only long material item type id, which IResourceMaterialDefinition extends.
 */
namespace ModCore
{
    public interface IMaterialItemTypeId
    {
        long MaterialItemTypeId { get; }
    }
}
