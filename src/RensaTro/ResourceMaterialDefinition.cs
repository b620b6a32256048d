/*
 * A material asset created from the Unity asset menu that carries a price modifier, color, rarity,
 * id and unlock flag. Its name is the asset name, which also builds the localisation keys.
 */
using System;
using ModCore;
using UnityEngine;
using Research;

namespace RensaTro
{
    [CreateAssetMenu(fileName = "Material", menuName = "RensaTro/Resource/Material")]
    [Serializable]
    public class ResourceMaterialDefinition : ScriptableObject, IResourceMaterialDefinition, IMaterialItemTypeId, Research.IUnlockableDefinition
    {
        public string Name { get => this.name; }
        /// <summary>
        /// field: SerializeField lets Unity serialize the backing fields of these auto-properties,
        /// so properties with private setters can still be filled in the inspector.
        /// </summary>
        [field: SerializeField]
        public float PriceModifier { get; private set; }

        [field: SerializeField]
        public Color Color { get; private set; }

        [field: SerializeField]
        public RarityTier RarityTier { get; private set; }

        [field: SerializeField]
        public long MaterialItemTypeId { get; set; }

        public void Init(float priceModifier, Color color)
        {
            this.PriceModifier = priceModifier;
            this.Color = color;
        }

        /// <summary>
        /// Copies only the price modifier and color; rarity, id and unlock flag keep their defaults
        /// on the new instance.
        /// </summary>
        public static ResourceMaterialDefinition FromIResourceMaterialDefinition(IResourceMaterialDefinition resourceMaterialDefinition)
        {
            ResourceMaterialDefinition resourceMaterialDefinitionNew = ResourceMaterialDefinition.CreateInstance<ResourceMaterialDefinition>();
            resourceMaterialDefinitionNew.Init(resourceMaterialDefinition.PriceModifier, resourceMaterialDefinition.Color);
            return resourceMaterialDefinitionNew;
        }
        [field: SerializeField]
        public bool HasToBeUnlocked { get; private set; }

        public string GetLocalizedName()
        {
            // Keys are the lower-cased asset name with a prefix, so an asset named Iron gives
            // material_iron.
            return LocalisationSystem.GetLocalisedValue("material_" + Name.ToLower());
        }

        public string GetLocalizedDescription()
        {
            return LocalisationSystem.GetLocalisedValue("material_description_" + Name.ToLower());
        }

        public object Clone()
        {
            // MemberwiseClone makes a shallow copy.
            return MemberwiseClone();
        }
    }
}
