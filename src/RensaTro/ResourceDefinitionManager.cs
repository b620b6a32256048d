/*
 * Resolves resource and material definitions by loading Addressable assets synchronously, and
 * falls back to definitions registered by mods. An id is first turned into an asset name through
 * IdTranslator. Plain items with a specific type are looked up in the Items folder, everything
 * else in the Combined folder, and materials in the MaterialType folder. Start must run before
 * mods register definitions or lookups reach the mod fallback, since Start creates the dictionary
 * they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Enums;
using RensaTro.Utils;
using ModCore;
using RensaTro.Items;
using UnityEngine.AddressableAssets;

namespace RensaTro {
    public class ResourceDefinitionManager : MonoSingleton<ResourceDefinitionManager>
    {
        private const string SpecificItemsPath = "Assets/Adressables/Items";
        private const string CombinedItemsPath = "Assets/Adressables/Items/Combined";
        private const string MartialItemsPath = "Assets/Adressables/Items/MaterialType";

        /// <summary>
        /// Mod definitions are keyed by either a specific item type id or an item type id, and both
        /// kinds of id share this one key space.
        /// </summary>
        private Dictionary<long, ResourceDefinition> _modDefinitions;

        public void Start()
        {
            _modDefinitions = new Dictionary<long, ResourceDefinition>();
        }

        public ResourceDefinition getResourceDefinition(string type)
        {
            // WaitForCompletion blocks until the asset is loaded, so the caller gets the
            // definition directly.
            return Addressables
                .LoadAssetAsync<ResourceDefinition>(
                    $"{SpecificItemsPath}/{type}.asset")
                .WaitForCompletion();
        }

        public ResourceDefinition getResourceItemDefinition(IResourceBase resource)
        {
            // A resource counts as specific only when it is not combined and its specific type is
            // not None, and the mod fallback uses the same id as the asset lookup.
            if (!resource.Combined && resource.SpecificItemTypeId != (EnumBase)SpecificItemType.None)
            {
                var definition = GetResourceItemDefinition(resource.SpecificItemTypeId, SpecificItemsPath);
                
                if (definition is null && !_modDefinitions.TryGetValue(resource.SpecificItemTypeId, out definition))
                {
                    return null;
                }

                return definition;
            }
            
            var combinedDefinition = GetResourceItemDefinition(resource.ItemTypeId, CombinedItemsPath);

            if (combinedDefinition is null && !_modDefinitions.TryGetValue(resource.ItemTypeId, out combinedDefinition))
            {
                return null;
            }

            return combinedDefinition;
        }
        
        
        public ResourceDefinition GetResourceItemDefinitionForMod(long itemTypeId) => 
            new [] {SpecificItemsPath, CombinedItemsPath}.Select(p =>  GetResourceItemDefinition(itemTypeId, p)).FirstOrDefault(i => i is not null);
        
        private ResourceDefinition GetResourceItemDefinition(long itemTypeId, string path)
        {
            // Ids unknown to IdTranslator give null instead of an asset load.
            if (!IdTranslator.Instance.Contains(itemTypeId))
            {
                return null;
            }

            return Addressables
                .LoadAssetAsync<ResourceDefinition>(
                    $"{path}/{IdTranslator.Instance.GetNameForId(itemTypeId)}.asset")
                .WaitForCompletion();
        }

        public ResourceMaterialDefinition getResourceMaterialDefinition(long typeId)
        {

            if (!IdTranslator.Instance.Contains(typeId))
            {
                return null;
            }

            return Addressables
                    .LoadAssetAsync<ResourceMaterialDefinition>(
                        $"{MartialItemsPath}/{IdTranslator.Instance.GetNameForId(typeId)}.asset")
                    .WaitForCompletion();
        }

        public void RegisterModResourceDefinition(ResourceDefinition definition)
        {
            // The first definition registered for an id is kept, and later ones with the same id
            // are ignored. A specific item is stored under both its specific id and its item type
            // id.
            if (!definition.InternalResource.Combined && definition.InternalResource.SpecificItemTypeId != (EnumBase)SpecificItemType.None && !_modDefinitions.ContainsKey(definition.InternalResource.SpecificItemTypeId))
            {
                _modDefinitions[definition.InternalResource.SpecificItemTypeId] = definition;
            }

            if (!_modDefinitions.ContainsKey(definition.InternalResource.ItemTypeId))
            {
                _modDefinitions[definition.InternalResource.ItemTypeId] = definition;
            }
        }
    }
}
