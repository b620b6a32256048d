using System;
using System.Collections.Generic;
using RensaTro.Items;
using UnityEngine;

namespace ModCore
{
    /// <summary>
    /// A requirement as a mod writes it: a shipped item named by ItemTypeId when FromBaseGame is
    /// set, otherwise the mod's own resource.
    /// </summary>
    [Serializable]
    public class ModResourceRequirement : IResourceRequirement
    {
        public IResourceDefinition Resource => InternalResource;
        [field: SerializeField] public ResourceDefinition InternalResource { get; private set; }
        [field: SerializeField] public bool FromBaseGame { get; private set; }
        [field: SerializeField] public long ItemTypeId { get; private set; }
        [field: SerializeField] public int Count { get; private set; }
        [field: SerializeField] public List<long> MaterialItemTypeIds { get; private set; } = new List<long>();
        [field: SerializeField] public bool IsMultipleOptional { get; private set; }
    }
}
