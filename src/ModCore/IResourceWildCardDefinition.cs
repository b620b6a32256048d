/*
 * Declares a named wildcard with a specific item type id and an icon.
 */
using UnityEngine;

namespace ModCore
{
    public interface IResourceWildCardDefinition
    {
        string Name { get; }
        long SpecificItemTypeId { get; }
        Sprite Icon { get; }
    }
}
