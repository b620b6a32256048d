/*
 * Plain data container for a building's saved state: identity, facing, name, recipe and crafting
 * progress, the input, progress, output and heat-source inventories, assigned workers, tick
 * counters and the Harbor's shipment task ids. Only members marked DataMember are serialized. The
 * parameterless constructor lets a serializer create an empty instance and then fill in the
 * properties. Harbor.OnSave takes the object its base save returns and adds its task ids before
 * returning it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using RensaTro.Enums;
using RensaTro.Items;
using JetBrains.Annotations;

namespace RensaTro.Buildings
{
    [JetBrains.Annotations.UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    [Serializable]
    [DataContract]
    public class BaseBuildingSaveData
    {
        public BaseBuildingSaveData()
        {
        }

        /// <summary>
        /// Sets every property it takes as a parameter. AlloyStationData, RecyclingStationSaveData,
        /// shipmentTaskId, returnShipmentTaskId and RequiredResources keep their defaults (null or
        /// Guid.Empty), so callers must set them afterwards. buildingTypeId sits between
        /// requiredOptionalResources and currentlyCraftingRecipe in the parameter list, so check
        /// argument order when adding parameters.
        /// </summary>
        public BaseBuildingSaveData(Guid id, Facing facing, string name, ResourceBase currentRecipe,
            List<ResourceRequirement> inputInventory, List<ResourceRequirement> progressInventory,
            List<ResourceRequirement> outputInventory, List<ResourceRequirement> heatsourceInventory,
            List<ResourceBase> selectedAcceptedInputs, List<Guid> workersAssigned, int tickCount,
            int tickCountRemainingForFuel, int currentFrequencyProgress,
            Dictionary<ResourceBase, int> requiredOptionalResources, long buildingTypeId, ResourceRecipe currentlyCraftingRecipe, ResourceDefinition currentlyCraftingResource, bool itemInProgress)
        {
            Id = id;
            Facing = facing;
            Name = name;
            CurrentRecipe = currentRecipe;
            InputInventory = inputInventory;
            ProgressInventory = progressInventory;
            OutputInventory = outputInventory;
            HeatsourceInventory = heatsourceInventory;
            SelectedAcceptedInputs = selectedAcceptedInputs;
            WorkersAssigned = workersAssigned;
            TickCount = tickCount;
            TickCountRemainingForFuel = tickCountRemainingForFuel;
            CurrentFrequencyProgress = currentFrequencyProgress;
            RequiredOptionalResources = requiredOptionalResources;
            CurrentlyCraftingRecipe = currentlyCraftingRecipe;
            CurrentlyCraftingResource = currentlyCraftingResource;
            ItemInProgress = itemInProgress;
            BuildingTypeId = buildingTypeId;
        }

        [DataMember] public Guid Id { get; set; }

        [DataMember] public Facing Facing { get; set; }

        [DataMember] public string Name { get; set; }

        [DataMember] public ResourceBase CurrentRecipe { get; set; }
        
        /// <summary>
        /// Kept apart from CurrentRecipe: these two hold the recipe and definition of the item
        /// currently being made, and ItemInProgress tells whether one is underway.
        /// </summary>
        [DataMember] public ResourceRecipe CurrentlyCraftingRecipe { get; set; }
        [DataMember] public ResourceDefinition CurrentlyCraftingResource { get; set; }
        [DataMember] public bool ItemInProgress { get; set; }

        [DataMember] public List<ResourceRequirement> InputInventory { get; set; }

        [DataMember] public List<ResourceRequirement> ProgressInventory { get; set; }

        [DataMember] public List<ResourceRequirement> OutputInventory { get; set; }

        [DataMember] public List<ResourceRequirement> HeatsourceInventory { get; set; }

        [DataMember] public List<ResourceBase> SelectedAcceptedInputs { get; set; }

        [DataMember] public List<Guid> WorkersAssigned { get; set; }

        [DataMember] public int TickCount { get; set; }

        [DataMember] public int TickCountRemainingForFuel { get; set; }

        [DataMember] public int CurrentFrequencyProgress { get; set; }
        
        [DataMember]
        public AlloyStationSaveData AlloyStationData { get; set; }

        [DataMember]
        public RecyclingStationSaveData RecyclingStationSaveData { get; set; }

        /// <summary>
        /// Stays Guid.Empty when the harbor had no shipment at save time; Harbor.OnLoad passes it
        /// to TimeBasedTaskManager.GetTask either way.
        /// </summary>
        [DataMember] public Guid shipmentTaskId { get; set; }

        [DataMember] public Guid returnShipmentTaskId { get; set; }

        /// <summary>
        /// The constructor never sets RequiredResources, and RequiredOptionalResources may be
        /// passed as null, so readers must handle null.
        /// </summary>
        [DataMember] [CanBeNull] public List<ResourceBase> RequiredResources { get; set; }
        [DataMember] [CanBeNull] public Dictionary<ResourceBase, int> RequiredOptionalResources { get; set; }

        /// <summary>
        /// Holds a BuildingType enum value cast to long, matching the subclasses' BuildingTypeId
        /// overrides.
        /// </summary>
        [DataMember] public long BuildingTypeId { get; set; }
    }
}
