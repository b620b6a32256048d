/*
 * Defines a wildcard resource by an item type id and an icon. FromIResourceWildCardDefinition
 * builds a fresh runtime instance from any implementation of the interface.
 */
using System;
using ModCore;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "Wildcard", menuName = "RensaTro/Resource/Wildcard")]
public class ResourceWildCardDefinition : ScriptableObject, IResourceWildCardDefinition
{
    [field: SerializeField]
    public Sprite Icon { get; private set; }

    [field: SerializeField]
    public long SpecificItemTypeId { get; private set; }

    /// <summary>
    /// Returns the Unity object name; the factory below does not copy it, so a converted wildcard
    /// keeps the name its new instance got.
    /// </summary>
    public string Name => name;

    public void Init(long wildCardId, Sprite icon)
    {
        SpecificItemTypeId = wildCardId;
        Icon = icon;
    }

    public static ResourceWildCardDefinition FromIResourceWildCardDefinition(
        IResourceWildCardDefinition resourceWildCardDefinition)
    {
        var result = CreateInstance<ResourceWildCardDefinition>();
        // Only the id and the icon are carried over from the source.
        result.Init(resourceWildCardDefinition.SpecificItemTypeId, resourceWildCardDefinition.Icon);

        return result;
    }
}
