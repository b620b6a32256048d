/*
 * Links a recipe input to a resource and a count, either through a full ResourceDefinition or
 * through a bare ResourceBase. InnerResource picks whichever is set, and the item-type, component
 * and text members all read from it. The duplicate methods split a requirement listing several
 * material ids into one requirement per material. Each of these holds a duplicated ResourceBase
 * and one id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using RensaTro.Enums;
using ModCore;
using UnityEngine;

namespace RensaTro.Items {
    [Serializable]
    [DataContract]
    public class ResourceRequirement : IResourceRequirement {
        public IResourceDefinition Resource => InternalResource;

        [DataMember]
        [field: SerializeField]
        public ResourceDefinition InternalResource { get; set; }

        [DataMember]
        private ResourceBase _resourceBase { get; set; }

        /// <summary>
        /// The definition's resource wins when a definition is set; _resourceBase is the fallback
        /// used by material copies.
        /// </summary>
        public ResourceBase InnerResource => InternalResource?.InternalResource ?? _resourceBase;

        [DataMember]
        [field: SerializeField]
        public int Count { get; set; }

        public bool FromBaseGame => throw new NotSupportedException();

        /// <summary>
        /// FormerlySerializedAs lets Unity load data saved under the earlier backing-field name.
        /// </summary>
        [DataMember]
        [field: SerializeField]
        [field: UnityEngine.Serialization.FormerlySerializedAs("<InternalMaterialItemTypeIds>k__BackingField")]
        public List<long> MaterialItemTypeIds { get; set; }

        [DataMember]
        [field: SerializeField]
        public bool IsMultipleOptional { get; private set; }

        public ResourceRequirement(ResourceBase resource, int count, bool isMultipleOptional = false) {
            _resourceBase = resource;
            Count = count;
            IsMultipleOptional = isMultipleOptional;
            MaterialItemTypeIds = new List<long>();
        }

        public ResourceRequirement() {
            MaterialItemTypeIds = new List<long>();
        }

        public ResourceRequirement(
            List<long> materialItemTypeIds,
            ResourceDefinition resource,
            ResourceBase resourceBase,
            int count,
            bool isMultipleOptional
        ) {
            MaterialItemTypeIds = new List<long>(materialItemTypeIds);
            InternalResource = resource;
            _resourceBase = resourceBase;
            Count = count;
            IsMultipleOptional = isMultipleOptional;
        }

        /// <summary>
        /// Returns this same object, not a copy, when there are no ids or the first is 0 or None.
        /// Otherwise each id that passes FilteredMaterials gives a requirement with a null
        /// definition, keeping Count and IsMultipleOptional.
        /// </summary>
        public List<ResourceRequirement> DuplicateForMaterials() {
            if (MaterialItemTypeIds == null || MaterialItemTypeIds.Count == 0 || MaterialItemTypeIds.FirstOrDefault() == 0 || MaterialItemTypeIds.FirstOrDefault() == (long)MaterialItemType.None) {
                return new List<ResourceRequirement>() { this };
            } 

            return ResourceBase.FilteredMaterials(MaterialItemTypeIds)
                .Select(id => InnerResource.DuplicateForMaterial(id))
                .Select(r => new ResourceRequirement(
                    new List<long>() { r.InternalMaterialItemTypeIds.First() },
                    null,
                    r,
                    Count,
                    IsMultipleOptional
                ))
                .ToList();
        }

        /// <summary>
        /// Skips the material filter and uses every id in ascending order, so ids [7, 3] give
        /// requirements for 3 then 7. Repeated ids give repeated requirements.
        /// </summary>
        public List<ResourceRequirement> DuplicateForMaterialsIgnoringFilters() {
            if (MaterialItemTypeIds == null || MaterialItemTypeIds.Count == 0 || MaterialItemTypeIds.FirstOrDefault() == 0 || MaterialItemTypeIds.FirstOrDefault() == (long)MaterialItemType.None) {
                return new List<ResourceRequirement>() { this };
            } 

            return MaterialItemTypeIds.OrderBy(x => x)
                .Select(id => InnerResource.DuplicateForMaterial(id))
                .Select(r => new ResourceRequirement(
                    new List<long>() { r.InternalMaterialItemTypeIds.First() },
                    null,
                    r,
                    Count,
                    IsMultipleOptional
                ))
                .ToList();
        }

        #region Mod Methods
        
        /// <summary>
        /// Base-game requirements look up the existing definition by item type. Mod requirements
        /// convert their own definition and register it with the manager. The result always holds a
        /// definition and no bare ResourceBase.
        /// </summary>
        public static ResourceRequirement FromIResourceRequirement(IResourceRequirement resourceRequirement) {
            var resourceDefinition = resourceRequirement.FromBaseGame
                ? ResourceDefinitionManager.Instance.GetResourceItemDefinitionForMod(resourceRequirement.ItemTypeId)
                : resourceRequirement.Resource != null
                    ? ResourceDefinition.FromIResourceDefinition(resourceRequirement.Resource)
                    : null;
            
            if (!resourceRequirement.FromBaseGame) {
                ResourceDefinitionManager.Instance.RegisterModResourceDefinition(resourceDefinition);
            }

            return new ResourceRequirement(
                resourceRequirement.MaterialItemTypeIds,
                resourceDefinition,
                null,
                resourceRequirement.Count,
                resourceRequirement.IsMultipleOptional
            );
        }
        
        #endregion
        
        /// <summary>
        /// With no material ids this gives "2x" plus the resource's text. A specific item type is
        /// shown by name; otherwise the item type is shown with its materials joined by "|".
        /// </summary>
        public override string ToString() {
            if (MaterialItemTypeIds == null || !MaterialItemTypeIds.Any()) {
                return $"{Count}x {InnerResource}";
            }

            if (SpecificItemTypeId != (long)SpecificItemType.None) {
                return $"{Count}x {EntityIdTranslator.TranslateGuidToSpecificItemType(SpecificItemTypeId)}";
            }

            var materialNames = MaterialItemTypeIds.Select(EntityIdTranslator.TranslateGuidToMaterialItemType);
            return $"{Count}x {EntityIdTranslator.TranslateGuidToItemType(ItemTypeId)} [{string.Join("|", materialNames)}]";
        }

        public void UpdateCount(int count) {
            Count = count;
        }

        #region Implementation of IItemTypeId

        public long ItemTypeId => InnerResource.ItemTypeId;

        public bool IsItemType(long itemTypeId) {
            return InnerResource.ItemTypeId == itemTypeId;
        }

        public bool ResourceBaseContainsMaterialType(long materialTypeId) {
            return InnerResource.MaterialItemTypeIds.Any(m => m == materialTypeId);
        }

        #endregion

        #region Implementation of ISpecificItemTypeId

        public long SpecificItemTypeId => InnerResource.SpecificItemTypeId;

        public bool IsSpecificItemType(long specificItemTypeId) {
            return InnerResource.SpecificItemTypeId == specificItemTypeId;
        }

        #endregion

        public List<ResourceBase> GetComponents() {
            return InnerResource.Components.ToList();
        }

        public Dictionary<int, int> GetComponentsCountDict() {
            // Keys are the hash codes of distinct components, and values count the entries equal
            // by ==. Components [A, A, B] give {hash(A): 2, hash(B): 1}.
            return GetComponents().Distinct().ToDictionary(r => r.GetHashCode(), r => InnerResource.Components.Count(c => c == r));
        }
    }
}
