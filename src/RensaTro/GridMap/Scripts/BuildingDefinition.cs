/*
 * Describes one placeable building type as a Unity asset. Its size, models, gold, worker and
 * material costs, road and placement flags, minimap colour and animator are all set in the
 * inspector and exposed read-only through ModCore interfaces. The localized name and description
 * are looked up from keys built from the asset name, with the key prefix chosen by building
 * category. The Before/On/After hook methods for ticking, item generation, heat source moves and
 * item creation do nothing here, and each On hook returns false.
 */
using System;
using System.Collections.Generic;
using RensaTro.Enums;
using RensaTro.Items;
using UnityEngine;

namespace RensaTro.GridMap.Scripts
{
    [Serializable]
    [CreateAssetMenu(fileName = "Building", menuName = "RensaTro/Building")]
    public class BuildingDefinition : ScriptableObject, ModCore.IBuildingDefinition, ModCore.IGridTypeDefinition, ModCore.IBuildingTypeId
    {
        /// <summary>
        /// Material costs as serialized entries, each pairing a resource with an integer amount.
        /// </summary>
        [field: SerializeField] public List<BuildingMaterialDefinition> InternalMaterialCosts { get; private set; }
        [field: SerializeField] public Color MiniMapColor { get; private set; } = new Color(128f, 128f, 128f);

        /// <summary>
        /// The Unity asset name; the localization keys below are built from its lowercase form.
        /// </summary>
        public string Name => name;

        [field: SerializeField] public int Width { get; private set; }
        [field: SerializeField] public int Height { get; private set; }

        [field: Tooltip("Key: sprite to show. Value: model to use. Dimensions have to be the same for all models.")]
        [field: SerializeField]
        public List<ModelDefinition> GameModels { get; private set; }

        /// <summary>
        /// Stored as a long and compared against BuildingType values cast to EnumBase when the
        /// localization key prefix is chosen.
        /// </summary>
        [field: SerializeField] public long BuildingTypeId { get; private set; }
        [field: SerializeField] public int GoldCost { get; private set; }
        [field: SerializeField] public int WorkersRequired { get; private set; }
        [field: SerializeField] public bool UsableInRoutes { get; private set; }
        [field: SerializeField] public bool PlaceableOnRoad { get; private set; }
        [field: SerializeField] public bool WalkableOnRoad { get; private set; }
        [field: SerializeField] public bool IsDecor { get; private set; }
        [field: SerializeField] public bool IsConnectableDecor { get; private set; }
        [field: SerializeField] public bool ShowInBuildingBar { get; private set; }
        [field: SerializeField] public bool HasToBeUnlocked { get; private set; }
        [field: SerializeField] public bool CanBeRemoved { get; private set; }
        [field: SerializeField] public bool CanBeRenamed { get; private set; }
        [field: SerializeField] public bool HeatSourceRequired { get; private set; }
        [field: SerializeField] public RuntimeAnimatorController Animator { get; private set; }
        public ModCore.ModBuildingOptions ModOptions { get; }

        /// <summary>
        /// Picks a key prefix by category. Marketplace, RecreationArea and harbor buildings use
        /// building_, other decor uses decor_, and everything else uses workstation_. For an asset
        /// named Bakery that is not decor, the key becomes workstation_bakery. The harbor check
        /// runs before IsDecor, so a harbor building flagged as decor still gets building_.
        /// </summary>
        public string GetLocalizedName()
        {
            var buildingType = BuildingTypeId;
            if (buildingType == (EnumBase)BuildingType.Marketplace ||
                buildingType == (EnumBase)BuildingType.RecreationArea ||
                buildingType.IsHarborBuilding(true))
                return LocalisationSystem.GetLocalisedValue($"building_{Name.ToLower()}");

            if (IsDecor)
                return LocalisationSystem.GetLocalisedValue($"decor_{Name.ToLower()}");
            return LocalisationSystem.GetLocalisedValue($"workstation_{Name.ToLower()}");
        }

        /// <summary>
        /// Mirrors GetLocalizedName with a description infix, so the Bakery example looks up
        /// workstation_description_bakery. Both methods must keep the same category checks so that
        /// a name and its description come from the same group.
        /// </summary>
        public string GetLocalizedDescription()
        {
            var buildingType = BuildingTypeId;
            if (buildingType == (EnumBase)BuildingType.Marketplace ||
                buildingType == (EnumBase)BuildingType.RecreationArea ||
                buildingType.IsHarborBuilding(true))
                return LocalisationSystem.GetLocalisedValue($"building_description_{Name.ToLower()}");

            if (IsDecor)
                return LocalisationSystem.GetLocalisedValue($"decor_description_{Name.ToLower()}");
            return LocalisationSystem.GetLocalisedValue($"workstation_description_{Name.ToLower()}");
        }

        /// <summary>
        /// Hook triples for the mod interface: the Before and After hooks are empty, each On hook
        /// returns false, and the building id is unused.
        /// </summary>
        public void BeforeOnTick(Guid buildingId) { }

        public bool OnTick(Guid buildingId) => false;

        public void AfterOnTick(Guid buildingId) { }

        public void BeforeOnGenerateItem(Guid buildingId) { }

        public bool OnGenerateItem(Guid buildingId) => false;

        public void AfterGenerateItem(Guid buildingId) { }

        public void BeforeOnMoveHeatsource(Guid buildingId) { }

        public bool OnMoveHeatsource(Guid buildingId) => false;

        public void AfterOnMoveHeatsource(Guid buildingId) { }

        public void BeforeOnStartItemCreation(Guid buildingId) { }

        public bool OnStartItemCreation(Guid buildingId) => false;

        public void AfterOnStartItemCreation(Guid buildingId) { }

        public void BeforeOnProgressItemCreation(Guid buildingId) { }

        public bool OnProgressItemCreation(Guid buildingId) => false;

        public void AfterOnProgressItemCreation(Guid buildingId) { }

        public void BeforeOnFinishItemCreation(Guid buildingId) { }

        public bool OnFinishItemCreation(Guid buildingId) => false;

        public void AfterOnFinishItemCreation(Guid buildingId) { }
    }
}
