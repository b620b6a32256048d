/*
 * Pairs one serialized resource with an integer cost, exposing the resource through its ModCore
 * interface type.
 */
using System;
using RensaTro.Items;
using UnityEngine;

namespace RensaTro.GridMap.Scripts
{
    [Serializable]
    public class BuildingMaterialDefinition : ModCore.IBuildingMaterialDefinition
    {
        [field: SerializeField] public ResourceBase InternalResource { get; private set; }
        public ModCore.IResourceBase Resource => InternalResource;
        [field: SerializeField] public int Cost { get; private set; }
    }
}
