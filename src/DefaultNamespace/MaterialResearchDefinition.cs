/*
 * Asset describing how one material is researched: its material, icon, tick cost and an ordered
 * list of required resources. A candidate ingredient list matches only when every position pairs
 * up under the private comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Items;
using ModCore;
using Research;
using UnityEngine;

namespace DefaultNamespace
{
    [Serializable]
    [CreateAssetMenu(fileName = "MaterialResearch", menuName = "RensaTro/Research/Material")]
    public class MaterialResearchDefinition : ScriptableObject, IUnlockableDefinition
    {
        /// <summary>
        /// A single static comparer is shared by every definition, because the comparer holds no
        /// state.
        /// </summary>
        private static RequirementComparer _comparer = new RequirementComparer();
        
        [Header("Material Details")]
        [SerializeField] private ResourceMaterialDefinition materialDefinition;
        [SerializeField] public Sprite icon;

        [Header("Unlock Requirements")] 
        public int ticksToResearch;
        public List<ResourceRequirement> materialRequirements;
        [field: SerializeField]
        public bool Achieved { get; set; }

        /// <summary>
        /// Exposes the serialized material through the unlockable interface, and its Name is what
        /// save data stores.
        /// </summary>
        public IResourceMaterialDefinition ItemToUnlock => materialDefinition;

        /// <summary>
        /// SequenceEqual is order- and length-sensitive. Requirements [A, B] do not match
        /// ingredients [B, A], and a third extra ingredient also fails.
        /// </summary>
        public bool MatchesResourceRequirements(IEnumerable<ResourceRequirement> requirements)
        {
            return materialRequirements.SequenceEqual(requirements, _comparer);
        }

        public object Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the same materialRequirements list
            // and material asset.
            return MemberwiseClone();
        }
        
        
        private class RequirementComparer : IEqualityComparer<ResourceRequirement>
        {
            /// <summary>
            /// Two requirements are equal when their inner resource item type ids match and then
            /// their first material item type ids match. If both are null, both comparisons see
            /// null and the result is true.
            /// </summary>
            public bool Equals(ResourceRequirement x, ResourceRequirement y)
            {
                var valueA = x?.InnerResource.ItemTypeId;
                var valueB = y?.InnerResource.ItemTypeId;
                if (valueA != valueB)
                    return false;
                
                var blockA = x?.MaterialItemTypeIds.FirstOrDefault();
                var blockB = y?.InnerResource.MaterialItemTypeIds.FirstOrDefault();

                return blockA == blockB;
            }

            public int GetHashCode(ResourceRequirement obj)
            {
                return obj.Resource.GetHashCode();
            }
        }
    }
}
