/*
 * Serializable record of one store entry: the resource sold, its store category and the material
 * id it is sold in. Its copy method gives each entry a resource specialised to that material.
 */
using System;
using System.Runtime.Serialization;
using RensaTro.Items;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
[DataContract]
public class StoreDefinition
{
    [field: SerializeField] [DataMember] public ResourceDefinition Resource { get; internal set; }
    [field: SerializeField] [DataMember] public StoreCategory Category { get; internal set; }
    [field: SerializeField] [DataMember] public long MaterialItemTypeId { get; internal set; }

    /// <summary>
    /// Don't remove, required for serialization
    /// </summary>
    public StoreDefinition()
    {
    }

    public void Init(ResourceDefinition resource, StoreCategory category, long material)
    {
        Resource = resource;
        Category = category;
        MaterialItemTypeId = material;
    }

    /// <summary>
    /// Copies the category and material, and replaces the resource with the copy that
    /// ResourceDefinition.DuplicateForMaterial returns for this material.
    /// </summary>
    public StoreDefinition DuplicateForMaterial()
    {
        return new StoreDefinition()
        {
            Category = Category,
            MaterialItemTypeId = MaterialItemTypeId,
            Resource = Resource.DuplicateForMaterial(MaterialItemTypeId)
        };
    }
}
