/*
 * Declares one generatable resource with a weight and a material item type id.
 */
namespace ModCore
{
    public interface IGeneratedResource
    {
        IResourceDefinition Resource { get; }
        int Weight { get; }
        long MaterialItemTypeId { get; }
    }
}
