/*
 * Provides serializable concrete forms of IGeneratedResource and IGeneratedResources so Unity can
 * store them. The single-entry factory copies the weight and material type id, and it converts the
 * resource through ResourceDefinition.FromIResourceDefinition. The list factory applies that
 * conversion to each element. Resources exposes the stored entries back through the interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Items;
using ModCore;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class GeneratedResource : IGeneratedResource
{
    /// <summary>
    /// FormerlySerializedAs lets data saved under the old field name "Resource" still load into
    /// this property.
    /// </summary>
    [field: FormerlySerializedAs("Resource")] [field: SerializeField] public ResourceDefinition InnerResource { get; set; }
    [field: SerializeField] public int Weight { get; set; }
    [field: SerializeField] public long MaterialItemTypeId { get; private set; }

    public IResourceDefinition Resource => InnerResource;

    public static GeneratedResource FromIGeneratedResource(IGeneratedResource generatedResource)
    {
        return new GeneratedResource()
        {
            InnerResource = ResourceDefinition.FromIResourceDefinition(generatedResource.Resource), 
            Weight = generatedResource.Weight,
            MaterialItemTypeId = generatedResource.MaterialItemTypeId
        };
    }
}

[Serializable]
public class GeneratedResources : IGeneratedResources
{
    [FormerlySerializedAs("Resources")] [SerializeField]
    public List<GeneratedResource> InnerResources = new ();

    /// <summary>
    /// Builds a new list on every access, so adding to or removing from the returned list leaves
    /// InnerResources unchanged.
    /// </summary>
    public List<IGeneratedResource> Resources => InnerResources.Cast<IGeneratedResource>().ToList();

    public static GeneratedResources FromIGeneratedResources(IGeneratedResources generatedResources)
    {
        return new GeneratedResources()
        {
            InnerResources = generatedResources.Resources.Select(GeneratedResource.FromIGeneratedResource).ToList()
        };
    }
}
