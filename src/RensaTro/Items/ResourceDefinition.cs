/*
 * Holds a resource's price, recipes and minimum-price icons as a Unity asset, and derives
 * per-material copies and buy and sell prices from them. The duplicate methods create instances
 * with CreateInstance and fill them through Init, and DuplicateForAllMaterials makes one copy per
 * filtered material id. Both price methods add each modifier's difference from Price, round up per
 * unit, multiply by count, and may then apply a material price modifier. Binary serialization goes
 * through GetObjectData and the matching protected constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using RensaTro.Enums;
using WorldEvent;
using ModCore;
using UnityEngine;

namespace RensaTro.Items {
    [Serializable]
    [CreateAssetMenu(fileName = "Resource", menuName = "RensaTro/Resource/Resource")]
    public class ResourceDefinition : ScriptableObject, IResourceDefinition, ISerializable, Research.IUnlockableDefinition {
        public string Name => name;

        public IResourceBase Resource => InternalResource;

        [field: SerializeField]
        public ResourceBase InternalResource { get; set; }

        [field: SerializeField]
        public bool Craftable { get; set; }

        [field: SerializeField]
        public bool HasComponents { get; set; }

        /// <summary>
        /// Builds a new list on every read, so changes to the returned list do not reach
        /// InternalPrivateRecipes; IconsForMinimumPrice behaves the same way.
        /// </summary>
        public List<IResourceRecipe> Recipes => InternalPrivateRecipes.Cast<IResourceRecipe>().ToList();

        [field: SerializeField]
        public List<ResourceRecipe> InternalPrivateRecipes { get; set; }

        [field: SerializeField]
        public float Price { get; set; }

        public List<IResourceIcon> IconsForMinimumPrice => InternalIconsForMinimumPrice.Cast<IResourceIcon>().ToList();

        [field: SerializeField]
        public List<ResourceIcon> InternalIconsForMinimumPrice { get; private set; }

        /// <summary>
        /// Kept private, so instances here come from CreateInstance and are then filled through
        /// Init.
        /// </summary>
        private ResourceDefinition() {
        }

        private void Init(
            ResourceBase resource,
            bool craftable,
            bool hasComponents,
            List<ResourceRecipe> recipes,
            float price,
            List<ResourceIcon> iconsForMinimumPrice,
            string name
        ) {
            InternalResource = resource;
            Craftable = craftable;
            HasComponents = hasComponents;
            InternalPrivateRecipes = recipes;
            Price = price;
            InternalIconsForMinimumPrice = iconsForMinimumPrice;
            this.name = name;
        }

        /// <summary>
        /// Returns a new definition whose resource is duplicated for the material. A null
        /// buildingTypeId keeps every recipe; otherwise only recipes for that building are kept.
        /// Each kept recipe is also duplicated for the material. The icon list is passed by
        /// reference, so the copy shares it.
        /// </summary>
        public ResourceDefinition DuplicateForMaterial(
            long materialItemTypeId,
            long? buildingTypeId = null
        ) {
            var copy = CreateInstance<ResourceDefinition>();
            copy.Init(
                InternalResource.DuplicateForMaterial(materialItemTypeId),
                Craftable,
                HasComponents,
                InternalPrivateRecipes
                    .Where(r => buildingTypeId == null || r.BuildingTypeId == buildingTypeId)
                    .Select(r => r.DuplicateForMaterial(materialItemTypeId))
                    .ToList(),
                Price,
                InternalIconsForMinimumPrice,
                Name
            );

            return copy;
        }

        /// <summary>
        /// Differs from DuplicateForMaterial only in that the recipes that pass the building filter
        /// are the same ResourceRecipe objects, not material copies.
        /// </summary>
        public ResourceDefinition DuplicateForMaterialIgnoreRecipe(
            long materialItemTypeId,
            long? buildingTypeId = null
        ) {
            var copy = CreateInstance<ResourceDefinition>();
            copy.Init(
                InternalResource.DuplicateForMaterial(materialItemTypeId),
                Craftable,
                HasComponents,
                InternalPrivateRecipes
                    .Where(r => buildingTypeId == null || r.BuildingTypeId == buildingTypeId)
                    .ToList(),
                Price,
                InternalIconsForMinimumPrice,
                Name
            );

            return copy;
        }

        public List<ResourceDefinition> DuplicateForAllMaterials() {
            var materials = ResourceBase.FilteredMaterials(Resource.MaterialItemTypeIds);
            var enumerable = materials as long[] ?? materials.ToArray();
            // With no filtered materials, one copy for MaterialItemType.None is returned, so the
            // list is never empty.
            return enumerable.Any() ? enumerable.Select(m => DuplicateForMaterial(m)).ToList() : new List<ResourceDefinition>() { DuplicateForMaterial((long)MaterialItemType.None) };
        }

        public int CalculateSellPrice(
            ResourceBase resource,
            int count = 1,
            float sellDifficultyModifier = 1f,
            long? materialItemTypeId = null
        ) {
            //Calculates the buy back price of the resource from the current price, adjusted by world events, then adds the component value or applies the material modifier.
            if (materialItemTypeId == null) {
                // FirstOrDefault gives 0 when the resource has no material ids; this id is only
                // used in the combined branch.
                materialItemTypeId = resource.MaterialItemTypeIds.FirstOrDefault();
            }

            // Each modifier adds its difference from Price, so the effects add rather than
            // multiply. With Price 10, difficulty 0.75 and an event modifier of 1.25, the
            // differences are -2.5 and 2.5, the ceiling of 10 is 10, and a count of 3 gives 30.
            float priceModFromDifficulty = sellDifficultyModifier * Price - Price;
            float priceModFromWorldEvent = WorldEventManager.Instance.GetPriceModifierFromEvent(resource, BuyHistoryType.Sell) * Price - Price;
            var totalCost = (float)(int)Math.Ceiling(Price + priceModFromDifficulty + priceModFromWorldEvent) * count;

            // Each component is priced at the same count as the resource. A duplicated
            // component adds its price once per occurrence.
            if (resource.Components.Any()) { //If the resource has components, we need to add them to the price
                foreach (var component in resource.Components) {
                    var componentItem = ResourceDefinitionManager.Instance.getResourceItemDefinition(component);
                    if (componentItem) {
                        // The recursive call uses the component's own definition with difficulty 1
                        // and the component's first material id, so this call's modifiers do not
                        // apply to it. A component with no definition adds nothing.
                        totalCost += componentItem.CalculateSellPrice(component, count);
                    }
                }
            } 
            else if (resource.Combined) {

                // Reached only for combined resources without components; a material modifier of
                // 1.5 turns 30 into 45.
                var resourceMaterial = ResourceDefinitionManager.Instance.getResourceMaterialDefinition((long)materialItemTypeId);

                if (resourceMaterial) {
                    totalCost = (int)Math.Ceiling(totalCost * resourceMaterial.PriceModifier);
                }
            }

            return (int)Math.Round(totalCost);
        }

        /// <summary>
        /// Unlike the sell price, the event modifier here uses this definition's own resource, and
        /// no component value is added. With Price 10, level 1.25, difficulty 1.5 and event 1, the
        /// differences are 2.5, 5 and 0, the ceiling of 17.5 is 18, and a count of 2 gives 36.
        /// </summary>
        public int CalculateBuyPrice(
            int count = 1,
            float levelPriceModifer = 1f,
            float buyDifficultyModifer = 1f,
            long? materialItemTypeId = null
        ) {
            //Calculate Purchase Price Method - We take the level buy modifier and take it away from the standard price, giving us the difference caused by the level we are on.
            //We then apply the buy modifier, taking away the standard price to give us the change due to the difficulty.
            //We then add everything up and round the total up to a whole number.
            float priceModFromLevel = levelPriceModifer * Price - Price;
            float priceModFromDifficulty = buyDifficultyModifer * Price - Price;
            float priceModFromWorldEvent = WorldEventManager.Instance.GetPriceModifierFromEvent(InternalResource, BuyHistoryType.Buy) * Price - Price;
            var totalCost = (float)(int)Math.Ceiling(Price + priceModFromLevel + priceModFromDifficulty + priceModFromWorldEvent) * count;
            // The material modifier applies only when a material id is passed; a modifier of 0.75
            // turns 36 into 27.
            if (Resource.Combined && materialItemTypeId != null) {

                var resourceMaterial = ResourceDefinitionManager.Instance.getResourceMaterialDefinition((long)materialItemTypeId);

                if (resourceMaterial) {
                    totalCost = (int)Math.Ceiling(totalCost * resourceMaterial.PriceModifier);
                }
            }

            return (int)Math.Round(totalCost);
        }

        #region Mod Methods
       
        /// <summary>
        /// Converts the resource, recipes and icons to concrete types; a null resource, recipe list
        /// or icon list stays null in the copy.
        /// </summary>
        public static ResourceDefinition FromIResourceDefinition(IResourceDefinition resourceDefinition) {
            var resourceDefinitionClone = CreateInstance<ResourceDefinition>();
            // Craftable is read from the mod-supplied definition, so the copy keeps the mod's value.
            resourceDefinitionClone.Init(
                resourceDefinition.Resource != null
                    ? ResourceBase.FromIResourceBase(resourceDefinition.Resource)
                    : null,
                resourceDefinition.Craftable,
                resourceDefinition.HasComponents,
                resourceDefinition.Recipes?.Select(ResourceRecipe.FromIResourceRecipe).ToList(),
                resourceDefinition.Price,
                resourceDefinition.IconsForMinimumPrice?.Select(ResourceIcon.FromIResourceIcon).ToList(),
                resourceDefinition.Name
            );

            return resourceDefinitionClone;
        }


        #endregion

        /// <summary>
        /// Reads the keys written by GetObjectData, so the key names in both methods must match.
        /// Recipes are not written, so they start as an empty list.
        /// </summary>
        protected ResourceDefinition(SerializationInfo info, StreamingContext context) {
            name = info.GetString("name");
            InternalResource = (ResourceBase)info.GetValue("Resource", typeof(ResourceBase));
            Craftable = info.GetBoolean("Craftable");
            HasComponents = info.GetBoolean("HasComponents");
            Price = info.GetSingle("Price");
            InternalIconsForMinimumPrice = (List<ResourceIcon>)info.GetValue("IconsForMinimumPrice", typeof(List<ResourceIcon>));
            hideFlags = (HideFlags)info.GetValue("hideFlags", typeof(HideFlags));

            /* Avoid failure when initialising newly added fields. */
            InternalPrivateRecipes = new List<ResourceRecipe>();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("name", Name);
            info.AddValue("Resource", InternalResource);
            info.AddValue("Craftable", Craftable);
            info.AddValue("HasComponents", HasComponents);
            info.AddValue("Price", Price);
            info.AddValue("IconsForMinimumPrice", InternalIconsForMinimumPrice);
            info.AddValue("hideFlags", hideFlags);
        }

        public object Clone() {
            // MemberwiseClone is shallow, so the clone shares the resource and the lists with this
            // instance.
            return MemberwiseClone();
        }
    }
}
