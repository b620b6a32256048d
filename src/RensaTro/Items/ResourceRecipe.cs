/*
 * Describes one way to craft a resource: required and optional inputs, ticks, heat, output
 * quantity, building and material override. Material variants are new recipes whose requirements
 * are built from a duplicated ResourceBase. These new requirements have no definition and no
 * material id list of their own. DuplicateForAllMaterials calls DuplicateForMaterial once per
 * material variant of each requirement. FromIResourceRecipe converts mod recipes into this type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Enums;
using ModCore;
using UnityEngine;
using UnityEngine.Serialization;

namespace RensaTro.Items {
    [Serializable]
    public class ResourceRecipe : IResourceRecipe {
        /// <summary>
        /// Builds a new list on each read; Optionals does the same.
        /// </summary>
        public List<IResourceRequirement> Requirements => InternalRequirements.Cast<IResourceRequirement>().ToList();

        [field: SerializeField]
        public List<ResourceRequirement> InternalRequirements { get; private set; }

        public List<IResourceRequirement> Optionals => InternalOptionals.Cast<IResourceRequirement>().ToList();
        
        [field: SerializeField]
        public List<ResourceRequirement> InternalOptionals { get; private set; }
        
        [field: SerializeField]
        public int TicksToCompleteItem { get; private set; }
        
        [field: SerializeField]
        public bool HeatSourceRequired { get; private set; }
        
        [field: SerializeField]
        public int OutputQuantity { get; private set; }
        
        [field: SerializeField]
        public long BuildingTypeId { get; private set; }
        
        [field: SerializeField]
        public bool OverrideMaterial { get; private set; }
        
        [field: SerializeField]
        public long MaterialItemTypeId { get; private set; }

        private ResourceRecipe() {
        }
        
        public List<ResourceRecipe> DuplicateForAllMaterials() {
            // Each requirement adds one recipe per variant of its resource, and every requirement
            // and optional in that recipe uses that single variant. Requirements with 3 and 2
            // variants give 5 recipes. The None material id has no effect here because a
            // resourceBase is passed.
            return InternalRequirements.SelectMany(r => r.InnerResource.DuplicateForAllMaterials()).Select(d => DuplicateForMaterial((long)MaterialItemType.None, d)).ToList();
        }

        /// <summary>
        /// When no resourceBase is given, each input is duplicated for materialItemTypeId. The
        /// exception is OverrideMaterial with an input whose item type is not None: that input uses
        /// its own first material id if it has one. Required inputs lose IsMultipleOptional;
        /// optionals keep it. The recipe's own MaterialItemTypeId is copied unchanged.
        /// </summary>
        public ResourceRecipe DuplicateForMaterial(long materialItemTypeId, ResourceBase resourceBase = null) {
            return new ResourceRecipe() {
                InternalRequirements = InternalRequirements.Select(r => new ResourceRequirement(
                    resourceBase ?? r.InnerResource.DuplicateForMaterial(OverrideMaterial && r.InnerResource.ItemTypeId != (long)ItemType.None ? (r.MaterialItemTypeIds.Any() ? r.MaterialItemTypeIds.First() : materialItemTypeId) : materialItemTypeId),
                    r.Count,
                    false
                )).ToList(),

                InternalOptionals = InternalOptionals.Select(r => new ResourceRequirement(
                    resourceBase ?? r.InnerResource.DuplicateForMaterial(OverrideMaterial && r.InnerResource.ItemTypeId != (long)ItemType.None ? (r.MaterialItemTypeIds.Any() ? r.MaterialItemTypeIds.First() : materialItemTypeId) : materialItemTypeId),
                    r.Count,
                    r.IsMultipleOptional
                )).ToList(),

                HeatSourceRequired = HeatSourceRequired,
                TicksToCompleteItem = TicksToCompleteItem,
                OutputQuantity = OutputQuantity,
                BuildingTypeId = BuildingTypeId,
                OverrideMaterial = OverrideMaterial,
                MaterialItemTypeId = MaterialItemTypeId
            };
        }
        
        public ResourceRecipe(
            List<ResourceRequirement> requirements,
            List<ResourceRequirement> optionals,
            int ticksToCompleteItem,
            bool heatSourceRequired,
            int outputQuantity,
            long buildingTypeId,
            bool overrideMaterial,
            long materialItemTypeId) {
            InternalRequirements = requirements;
            InternalOptionals = optionals;
            TicksToCompleteItem = ticksToCompleteItem;
            HeatSourceRequired = heatSourceRequired;
            OutputQuantity = outputQuantity;
            BuildingTypeId = buildingTypeId;
            OverrideMaterial = overrideMaterial;
            MaterialItemTypeId = materialItemTypeId;
        }

        #region Mod Methods
        /// <summary>
        /// Null requirement or optional lists become empty lists, so the duplicate methods can
        /// always enumerate them.
        /// </summary>
        public static ResourceRecipe FromIResourceRecipe(IResourceRecipe resourceRecipe) {
            return new ResourceRecipe(
                resourceRecipe.Requirements?.Select(ResourceRequirement.FromIResourceRequirement).ToList() ?? new List<ResourceRequirement>(),
                resourceRecipe.Optionals?.Select(ResourceRequirement.FromIResourceRequirement).ToList() ?? new List<ResourceRequirement>(),
                resourceRecipe.TicksToCompleteItem,
                resourceRecipe.HeatSourceRequired,
                resourceRecipe.OutputQuantity,
                resourceRecipe.BuildingTypeId,
                resourceRecipe.OverrideMaterial,
                resourceRecipe.MaterialItemTypeId
            );
        }
       
        #endregion

    }
}
