using System.Collections.Generic;

namespace ModCore
{
    /// <summary>
    /// When FromBaseGame is set, ItemTypeId names a shipped item and Resource is not read.
    /// </summary>
    public interface IResourceRequirement
    {
        IResourceDefinition Resource { get; }
        bool FromBaseGame { get; }
        long ItemTypeId { get; }
        int Count { get; }
        List<long> MaterialItemTypeIds { get; }
        bool IsMultipleOptional { get; }
    }
}
