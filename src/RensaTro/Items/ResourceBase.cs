/*
 * Describes one inventory item: either a specific item or an item type made from one or more
 * materials. It also turns the item into localisation keys, icons and rarity tiers. Constructors,
 * Unity field serialization and ISerializable all fill the same properties. Combined is derived
 * from SpecificItemTypeId in the regular constructors, and it decides which rarity and text path
 * is used. Asset lookups load Addressables synchronously. Two static caches, one for rarity per
 * material id and one for sprite per texture, are shared by every instance. Equality and hashing
 * let items act as keys, with materials compared regardless of order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using RensaTro.Enums;
using RensaTro.Utils;
using JetBrains.Annotations;
using ModCore;
using MyBox;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace RensaTro.Items
{
   [Serializable]
   public class ResourceBase : IEquatable<ResourceBase>, ISerializable, IResourceBase
   {
      /// <summary>
      /// True for material-based items and false for specific items; the constructors set it from
      /// whether the specific type is None.
      /// </summary>
      [field: SerializeField]
      public bool Combined { get; set; }

      /// <summary>
      /// FormerlySerializedAs keeps data that Unity stored under the old backing-field name, so it
      /// loads into this renamed property.
      /// </summary>
      [field: SerializeField, UnityEngine.Serialization.FormerlySerializedAs("<MaterialItemTypeIds>k__BackingField")]
      public List<long> InternalMaterialItemTypeIds { get; set; }

      /// <summary>
      /// Reading this never yields an empty list: an empty stored list is replaced in place by
      /// [None] on first read, so later reads of the internal list see that too.
      /// </summary>
      public List<long> MaterialItemTypeIds
      {
         get
         {
            if (!InternalMaterialItemTypeIds.Any())
               InternalMaterialItemTypeIds = new List<long>
               {
                  (long)MaterialItemType.None
               };

            return InternalMaterialItemTypeIds;
         }
      }

      [field: SerializeField]
      public long ItemTypeId { get; set; }

      [field: SerializeField]
      public long SpecificItemTypeId { get; set; }
      
      private List<ResourceBase> _components;
      /// <summary>
      /// Wraps the live list in a read-only view on each read, so later SetComponents or
      /// AddComponent calls show through; an unset list reads as empty.
      /// </summary>
      public ReadOnlyCollection<ResourceBase> Components => new (_components ?? new List<ResourceBase>());

      public void SetComponents(List<ResourceBase> components)
      {
         // Keeps the caller's list itself rather than a copy, so the caller's later edits change
         // this item's components.
         _components = components;
      }


      [field: SerializeField]
      public DifficultyToCreate DifficultyToCreate { get; set; } = DifficultyToCreate.NotPurchasable;

      [field: SerializeField]
      [field: ConditionalField("<Combined>k__BackingField", true)]
      public RarityTier RarityTierForSpecificItem { get; set; } = ModCore.RarityTier.Common;

      /// <summary>
      /// Specific items report their own tier; combined items look up the tier of their first
      /// material, which can be null.
      /// </summary>
      public RarityTier? RarityTier
      {
         get
         {
            if (!Combined)
               return RarityTierForSpecificItem;

            return GetRarityTierForMaterial();
         }
      }

      [field: SerializeField]
      public bool IsPossibleHeatSource { get; set; }

      [field: SerializeField]
      public int ProvidesHeatForTicks { get; set; }
      
      [field: SerializeField]
      public bool HasToBeUnlocked { get; set; }
      
      /// <summary>
      /// Builds a fresh list on every read. FilteredMaterials uses it only when the build is
      /// limited.
      /// </summary>
      private static List<long> BlacklistedMaterialItemTypes => new List<long>
      {
         (long)MaterialItemType.Steel,
         (long)MaterialItemType.Platinum,
         (long)MaterialItemType.Titanium,
         (long)MaterialItemType.Bronze,
         (long)MaterialItemType.RoseGold,
         (long)MaterialItemType.Silver
      };

      /// <summary>
      /// Drops blacklisted ids in a limited build, keeps only materials whose translated names are
      /// unlocked, and sorts ascending. Example: [9, 2, 5] with 9 locked gives [2, 5].
      /// </summary>
      public static IList<long> FilteredMaterials(IEnumerable<long> materials)
      {
         if (MonoSingleton<BuildFeatureManager>.Instance.LimitedBuild)
            materials = materials.Except(BlacklistedMaterialItemTypes);
         
         return materials.Where(m => MonoSingleton<UnlockablesManager>.Instance.HasUnlockedMaterial(MonoSingleton<IdTranslator>.Instance.GetNameForId(m))).OrderBy(x => x).ToList();
      }

      public ResourceBase(List<long> materialItemTypes, long itemTypeId, long specificItemTypeId, bool isPossibleHeatSource = false, int providesHeatForTicks = 0, List<ResourceBase> components = null, DifficultyToCreate difficultyToCreate = DifficultyToCreate.NotPurchasable, RarityTier rarityTierForSpecificItem = ModCore.RarityTier.Common, bool hasToBeUnlocked = false)
      {
         // An item counts as combined exactly when it has no specific type, so one of the two id
         // fields always carries the identity.
         Combined = specificItemTypeId == (long)SpecificItemType.None;
         InternalMaterialItemTypeIds = new List<long>(materialItemTypes);
         ItemTypeId = itemTypeId;
         SpecificItemTypeId = specificItemTypeId;
         _components = components ?? new List<ResourceBase>();
         DifficultyToCreate = difficultyToCreate;
         RarityTierForSpecificItem = rarityTierForSpecificItem;
         IsPossibleHeatSource = isPossibleHeatSource;
         ProvidesHeatForTicks = providesHeatForTicks;
         HasToBeUnlocked = hasToBeUnlocked;
      }

      /// <summary>
      /// Reads the same names that GetObjectData writes; materials come back from one comma-joined
      /// string.
      /// </summary>
      protected ResourceBase(SerializationInfo info, StreamingContext context)
      {
         Combined = info.GetBoolean("combined");
         var materialTypes = info.GetString("materialTypeIds");
         List<long> materialTypeIds;
         // A single id has no comma, so it is parsed alone. Example: "5" gives [5], and "3,7" goes
         // through Split to give [3, 7].
         if (!materialTypes.Contains(","))
         {
            materialTypeIds = new List<long>();
            materialTypeIds.Add(long.Parse(materialTypes));
         }
         else
         {
            materialTypeIds = materialTypes.Split(',').Select(long.Parse).ToList();
         }

         InternalMaterialItemTypeIds = new List<long>(materialTypeIds);
         ItemTypeId = info.GetInt64("itemTypeId");
         SpecificItemTypeId = info.GetInt64("specificItemTypeId");
         _components = (List<ResourceBase>)info.GetValue("components", typeof(List<ResourceBase>));
         DifficultyToCreate = (DifficultyToCreate)info.GetInt16("difficultyToCreate");
         IsPossibleHeatSource = info.GetBoolean("isPossibleHeatSource");
         ProvidesHeatForTicks = info.GetInt16("providesHeatForTicks");
         HasToBeUnlocked = info.GetBoolean("hasToBeUnlocked");
      }

      public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         info.AddValue("combined", Combined);
         // Uses the filling getter, so an item with no materials is stored as the None id rather
         // than an empty string.
         info.AddValue("materialTypeIds", string.Join(",", MaterialItemTypeIds.Select(m => m.ToString())));
         info.AddValue("itemTypeId", ItemTypeId);
         info.AddValue("specificItemTypeId", SpecificItemTypeId);
         info.AddValue("components", _components ?? new List<ResourceBase>());
         info.AddValue("difficultyToCreate", (int)DifficultyToCreate);
         info.AddValue("isPossibleHeatSource", IsPossibleHeatSource);
         info.AddValue("providesHeatForTicks", ProvidesHeatForTicks);
         info.AddValue("hasToBeUnlocked", HasToBeUnlocked);
      }
      
      /// <summary>
      /// Builds a lower-cased key with the "item_" prefix. A specific type wins and gives
      /// item_&lt;specific&gt;. A null or None material gives item_&lt;itemtype&gt;. Otherwise the
      /// key is item_&lt;material&gt;_&lt;itemtype&gt;.
      /// </summary>
      public string GetKeyForMaterial(long? typeId)
      {
         if (SpecificItemTypeId != (long)SpecificItemType.None)
            return "item_" + MonoSingleton<IdTranslator>.Instance.GetNameForId(SpecificItemTypeId).ToLower();

         if (typeId == null || typeId == (long)MaterialItemType.None)
            return "item_" + MonoSingleton<IdTranslator>.Instance.GetNameForId(ItemTypeId).ToLower();
         
         return "item_" + MonoSingleton<IdTranslator>.Instance.GetNameForId(typeId.Value).ToLower() + "_" +
                MonoSingleton<IdTranslator>.Instance.GetNameForId(ItemTypeId).ToLower();
      }

      /// <summary>
      /// Maps a material id to its tier across all items, so each material's definition asset is
      /// loaded at most once.
      /// </summary>
      private static Dictionary<long, RarityTier> _rarityTierCache;

      // One sprite per loaded texture, so repeated keys reuse it rather than create another.
      private static Dictionary<Texture2D, Sprite> _materialSpriteCache;

      /// <summary>
      /// A null material gives the specific tier, or null for combined items. A material this item
      /// lacks, or an id the translator does not know, also gives null. Otherwise the material's
      /// definition asset is loaded synchronously by its translated name, and its tier is cached.
      /// </summary>
      public RarityTier? GetRarityTierForMaterial(long? typeId)
      {
         if (typeId == null)
            return Combined ? null : RarityTierForSpecificItem;

         if (!InternalMaterialItemTypeIds.Contains(typeId.Value))
            return null;

         _rarityTierCache ??= new Dictionary<long, RarityTier>();

         if (_rarityTierCache.TryGetValue(typeId.Value, out var cached))
            return cached;

         var idTranslator = MonoSingleton<IdTranslator>.Instance;
         if (!idTranslator.Contains(typeId.Value))
            return null;

         var materialName = idTranslator.IdTranslationDict[typeId.Value];
         var asset = Addressables.LoadAssetAsync<ResourceMaterialDefinition>(
            $"Assets/Adressables/Items/MaterialType/{materialName}.asset"
         ).WaitForCompletion();

         _rarityTierCache[typeId.Value] = asset.RarityTier;
         return asset.RarityTier;
      }

      /// <summary>
      /// On an empty list FirstOrDefault yields 0 rather than null, so the call goes through the
      /// contains check instead of the null branch.
      /// </summary>
      public RarityTier? GetRarityTierForMaterial() => GetRarityTierForMaterial(InternalMaterialItemTypeIds.FirstOrDefault());

      /// <summary>
      /// Key is always the material-free key; the material only changes the sprite and the text.
      /// The default text comes from the mod manager, using the specific type when the item type is
      /// None.
      /// </summary>
      public ResourceKeys GetResourceKey(long? typeId = null, [CanBeNull] string fallbackValue = null, [CanBeNull] Sprite fallBackSprite = null)
      {
         fallbackValue ??= MonoSingleton<FIModManager>.Instance.GetName(ItemTypeId == (long)ItemType.None ? SpecificItemTypeId : ItemTypeId, typeId);
         
         var key = GetKeyForMaterial(null);

         Sprite sprite;
         if (typeId == null)
         {
            // Substring(5) strips "item_" to form the icon path. Example: "item_a_b" loads
            // ".../Items/a_b.png".
            var spriteOperation = Addressables.LoadAssetAsync<Sprite>("Assets/Adressables/Icons/Items/" + key.Substring(5, key.Length - 5) + ".png");
            sprite = spriteOperation.WaitForCompletion();

            // A missing address surfaces as InvalidKeyException on the operation, not as a thrown
            // error. In that case the caller's sprite is used, or else the generic finished-item
            // icon.
            if (spriteOperation.OperationException is InvalidKeyException invalidKeyException)
            {
               Debug.LogWarning($"[Adressables] Unable to load Sprite for key {invalidKeyException.Key}");

               sprite = fallBackSprite ?? Addressables.LoadAssetAsync<Sprite>("Assets/Adressables/Icons/Items/Any Finished Item.png").WaitForCompletion();
            }
            
            return new ResourceKeys()
            {
               Key = key,
               Sprite = sprite,
               Localised = LocalisationSystem.HasKey(key) ? LocalisationSystem.GetLocalisedValue(key) : fallbackValue,
            };
         }

         // The material icon is tried first. If it is missing, the base icon is tried, and then
         // the fallback sprite or the generic texture.
         var materialKey = GetKeyForMaterial(typeId);
         
         Sprite materialSprite = null;
         
         var textureLoadOperation = Addressables.LoadAssetAsync<Texture2D>("Assets/Adressables/Icons/Items/" + materialKey.Substring(5, materialKey.Length - 5) + ".png");
         
         var materialTexture = textureLoadOperation.WaitForCompletion();
         
         // A missing material texture completes as null, which is why this check sends the lookup
         // on to the base icon.
         if (materialTexture == null)
         {
            var textureOperation = Addressables.LoadAssetAsync<Texture2D>("Assets/Adressables/Icons/Items/" + key.Substring(5, key.Length - 5) + ".png");
            materialTexture = textureOperation.WaitForCompletion();

            if (textureOperation.OperationException is InvalidKeyException invalidKeyException)
            {
               Debug.LogWarning($"[Adressables] Unable to load Sprite for key {invalidKeyException.Key}");

               if (fallBackSprite != null)
                  materialSprite = fallBackSprite;
               else
                  materialTexture = Addressables.LoadAssetAsync<Texture2D>("Assets/Adressables/Icons/Items/Any Finished Item.png").WaitForCompletion();
            }
         }

         _materialSpriteCache ??= new Dictionary<Texture2D, Sprite>();
         // When only a fallback sprite was chosen, the texture is null and the sprite is kept.
         // Otherwise one sprite per texture is built with a centred pivot, or reused from the
         // cache.
         if (materialTexture != null && !_materialSpriteCache.TryGetValue(materialTexture, out materialSprite))
         {
            materialSprite = _materialSpriteCache[materialTexture] = Sprite.Create(materialTexture,
               new Rect(0f, 0f, materialTexture.width, materialTexture.height),
               new Vector2(0.5f, 0.5f));
         }

         var localised = LocalisationSystem.GetLocalisedValue(materialKey);
         // Material text is used only if its key exists and the value is non-empty. Otherwise the
         // base key's text is used, and failing that the fallback.
         localised = string.IsNullOrEmpty(localised) || !LocalisationSystem.HasKey(materialKey)
            ? (LocalisationSystem.HasKey(key) ? LocalisationSystem.GetLocalisedValue(key) : fallbackValue)
            : localised;

         // Items with components or a real specific type (not NoItem or None) may swap their icon
         // depending on sell price.
         if (Components.Any() || (SpecificItemTypeId != (long)SpecificItemType.NoItem && SpecificItemTypeId != (long)SpecificItemType.None))
         {
            var itemDefinition = MonoSingleton<ResourceDefinitionManager>.Instance.getResourceItemDefinition(this);

            if (itemDefinition == null)
            {
               Debug.LogError($"itemDefinition not found for {this}");
            }
            else
            {
               var price = itemDefinition.CalculateSellPrice(this, 1, 1f);

               // Picks the override with the highest threshold not above the price. Example:
               // thresholds 10, 50 and 100 with price 60 are ordered 100, 50, 10, and the first at
               // or below 60 is 50.
               var minimalPriceIconOverride = itemDefinition.IconsForMinimumPrice?.OrderByDescending(i => i.MinimumPrice).FirstOrDefault(r => r.MinimumPrice <= price);

               if (minimalPriceIconOverride != null)
                  materialSprite = minimalPriceIconOverride.Sprite;
            }
         }

         return new ResourceKeys()
         {
            Key = key,
            Sprite = materialSprite,
            Localised = localised,
         };
      }

      public ResourceBase()
      {
      }

      public List<ResourceKeys> GetResourceKeys([CanBeNull] string fallbackValue = null)
      {
         // Gives one entry per material, in list order, each with its own icon and text.
         var keys = MaterialItemTypeIds.Select(m => GetResourceKey(m, fallbackValue)).ToList();
         if (!keys.Any())
            keys.Add(GetResourceKey(null, fallbackValue));

         return keys;
      }

      public List<ResourceKeys> GetResourceKeysForComponents()
      {
         // Each component is described by its first material only.
         return Components.Select(c => c.GetResourceKey(c.MaterialItemTypeIds.FirstOrDefault())).ToList();
      }

      public List<ResourceBase> DuplicateForAllMaterials()
      {
         // Gives one single-material copy per material that passes the unlock and build filters.
         // If none passes, a single None-material copy is returned so callers always get at least
         // one item.
         var resourceBases = FilteredMaterials(MaterialItemTypeIds).Select(DuplicateForMaterial).ToList();

         if (!resourceBases.Any())
            resourceBases.Add(DuplicateForMaterial((long)MaterialItemType.None));

         return resourceBases;
      }
      
      public List<ResourceBase> DuplicateForAllMaterialsIgnoringFilters()
      {
         // Same as DuplicateForAllMaterials but keeps locked and blacklisted materials.
         var resourceBases = MaterialItemTypeIds.Select(DuplicateForMaterial).ToList();

         if (!resourceBases.Any())
            resourceBases.Add(DuplicateForMaterial((long)MaterialItemType.None));

         return resourceBases;
      }

      public ResourceBase DuplicateForMaterial(long materialItemTypeId)
      {
         List<long> materialTypeIds;

         // Only items that have an item type get a real material. Every other request, including
         // None, yields a copy whose material list is [None].
         if (materialItemTypeId != (long)MaterialItemType.None && ItemTypeId != (long)ItemType.None)
         {
            // Asking for a material the item does not have throws, and the message lists the
            // item's materials by name.
            if (!MaterialItemTypeIds.Contains(materialItemTypeId))
            {
               var materialItemTypesDict = MaterialItemType.GetKeyValuePairs();

               var itemTypeName = materialItemTypesDict.FirstOrDefault(m => m.Value == materialItemTypeId).Key;

               var materials = MaterialItemTypeIds.Select(m => materialItemTypesDict.FirstOrDefault(mm => mm.Value == m).Key);

               throw new InvalidOperationException($"ResourceBase does not contain requested material ({itemTypeName}).\n Materials in ResourceBase: {string.Join(" - ", materials)}");
            }

            if (MaterialItemTypeIds.Count == 1)
               materialItemTypeId = MaterialItemTypeIds.First();

            // Keeps every matching entry, so duplicates survive. Example: [4, 4, 6] asked for 4
            // gives [4, 4].
            materialTypeIds = MaterialItemTypeIds.Where(m => m == materialItemTypeId).ToList();
         }
         else
         {
            materialTypeIds = new List<long>();
            materialTypeIds.Add((long)MaterialItemType.None);
         }

         // The copy shares this item's components list, and its difficulty and rarity reset to
         // NotPurchasable and Common. Combined is recomputed, so the flag stays the same as this
         // item's.
         return new ResourceBase(materialTypeIds, ItemTypeId, SpecificItemTypeId, IsPossibleHeatSource, ProvidesHeatForTicks, _components, DifficultyToCreate.NotPurchasable, ModCore.RarityTier.Common, HasToBeUnlocked);
      }

      /// <summary>
      /// Adds the same instance count times. An item made by the parameterless constructor gets its
      /// list on the first add.
      /// </summary>
      public void AddComponent(ResourceBase component, int count = 1)
      {
         _components ??= new List<ResourceBase>();
         // A count of zero or less adds nothing.
         for (var i = 0; i < count; i++)
            _components.Add(component);
      }

      /// <summary>
      /// Checks raw zeros, which FromIResourceBase maps to the None ids.
      /// </summary>
      public bool IsEmpty() => ItemTypeId == 0 && SpecificItemTypeId == 0;

      /// <summary>
      /// These shared instances are specific items, so Combined is false. Their empty material
      /// lists become [None] on first read through MaterialItemTypeIds.
      /// </summary>
      public static readonly ResourceBase GoldCoin = new (new List<long>(), (long)ItemType.None, (long)SpecificItemType.GoldCoin);
      public static readonly ResourceBase NoItem = new (new List<long>(), (long)ItemType.None, (long)SpecificItemType.NoItem);
      public static readonly ResourceBase Coal = new (new List<long>(), (long)ItemType.None, (long)SpecificItemType.Coal, true, 20);

      /// <summary>
      /// Equality ignores Components, DifficultyToCreate, rarity and heat values, and treats
      /// materials as a set of matching size: [1,2] equals [2,1], but [1,1] also equals [1,2].
      /// A null operand equals only null.
      /// </summary>
      public static bool operator ==(ResourceBase resourceBaseA, ResourceBase resourceBaseB)
      {
         if (resourceBaseA is null || resourceBaseB is null)
            return ReferenceEquals(resourceBaseA, resourceBaseB);

         return resourceBaseA.Combined == resourceBaseB.Combined
                && resourceBaseA.ItemTypeId == resourceBaseB.ItemTypeId
                && resourceBaseA.SpecificItemTypeId == resourceBaseB.SpecificItemTypeId
                && resourceBaseA.MaterialItemTypeIds.Count == resourceBaseB.MaterialItemTypeIds.Count
                && resourceBaseB.MaterialItemTypeIds.All(m => resourceBaseA.MaterialItemTypeIds.Contains(m));
      }

      /// <summary>
      /// Negates == rather than restating it.
      /// </summary>
      public static bool operator !=(ResourceBase resourceBaseA, ResourceBase resourceBaseB) => !(resourceBaseA! == resourceBaseB);

      /// <summary>
      /// A null argument gives false, because this instance is not null.
      /// </summary>
      public bool Equals(ResourceBase other) => this == other!;

      public override bool Equals(object obj)
      {
         if (obj is null)
            return false;

         if (ReferenceEquals(this, obj))
            return true;

         // Unlike ==, this also needs the same runtime type, so a subclass instance never equals a
         // base instance here.
         if (obj.GetType() != GetType())
            return false;

         return Equals((ResourceBase)obj);
      }

      /// <summary>
      /// Materials are hashed in id order, as == ignores their order. The hash also folds in
      /// Components, which == does not compare, so items equal under == with other components
      /// hash differently and stay apart as inventory and stats keys.
      /// </summary>
      public override int GetHashCode()
      {
         var hashCode = new HashCode();
         hashCode.Add(Combined);

         foreach (var materialItemTypeId in MaterialItemTypeIds.OrderBy(m => m))
            hashCode.Add(materialItemTypeId);

         hashCode.Add(ItemTypeId);
         hashCode.Add(SpecificItemTypeId);

         // Components are hashed in list order and recursively, so the same components in another
         // order give a different hash.
         foreach (var resourceBase in Components)
            hashCode.Add(resourceBase.GetHashCode());

         return hashCode.ToHashCode();
      }

      public static ResourceBase FromIResourceBase(IResourceBase resourceBase)
      {
         // Zero ids become the None ids. The copy has no components, hasToBeUnlocked is always
         // false, and Combined is derived by the constructor.
         return new ResourceBase(resourceBase.MaterialItemTypeIds.ToList(),
            resourceBase.ItemTypeId == 0 ? (long)ItemType.None : resourceBase.ItemTypeId,
            resourceBase.SpecificItemTypeId == 0 ? (long)SpecificItemType.None : resourceBase.SpecificItemTypeId,
            resourceBase.IsPossibleHeatSource, resourceBase.ProvidesHeatForTicks,
            null, resourceBase.DifficultyToCreate, resourceBase.RarityTierForSpecificItem, false);
      }

      public override string ToString()
      {
         if (!Combined)
            return $"SpecificItemType: {EntityIdTranslator.TranslateGuidToSpecificItemType(SpecificItemTypeId)}";

         // Reads the internal list directly, so an empty list prints as "[]" without being
         // replaced by None.
         var materials = InternalMaterialItemTypeIds.Select(EntityIdTranslator.TranslateGuidToMaterialItemType);
         return $"ItemType: {EntityIdTranslator.TranslateGuidToItemType(ItemTypeId)} [{string.Join("|", materials)}]";
      }

      public bool IsItemType(long itemTypeId) => ItemTypeId == itemTypeId;
      public bool ContainsMaterialType(long materialTypeId) => MaterialItemTypeIds.Any(m => m == materialTypeId);
      public bool IsSpecificItemType(long specificItemTypeId) => SpecificItemTypeId == specificItemTypeId;

      public bool IsSameType(ResourceBase item)
      {
         if (item is null)
            return false;

         return IsItemType(item.ItemTypeId) && IsSpecificItemType(item.SpecificItemTypeId);
      }

      /// <summary>
      /// Checks only whether this item contains the other item's first material; this item's other
      /// materials are not compared.
      /// </summary>
      public bool IsSameTypeAndFirstMaterial(ResourceBase item)
      {
         if (item is null)
            return false;

         return IsSameType(item) && ContainsMaterialType(item.MaterialItemTypeIds.FirstOrDefault());
      }

      /// <summary>
      /// Uses the same size-and-set test as ==, but without comparing Combined.
      /// </summary>
      public bool IsSameTypeAndAllMaterials(ResourceBase item)
      {
         if (item is null)
            return false;

         return IsSameType(item)
                && MaterialItemTypeIds.Count == item.MaterialItemTypeIds.Count
                && item.MaterialItemTypeIds.All(m => MaterialItemTypeIds.Contains(m));
      }

      /// <summary>
      /// Counts must match. Each of this item's components needs some component in the other item
      /// with the same type and materials, so [A, A] against [A, B] passes.
      /// </summary>
      public bool IsSameTypeAndComponents(ResourceBase item)
      {
         if (item is null)
            return false;

         if (!IsSameType(item) || item.Components.Count != Components.Count)
            return false;

         var allComponents = true;

         foreach (var component in Components)
         {
            allComponents = item.Components.Any(c => c.IsSameTypeAndAllMaterials(component));

            if (!allComponents)
               break;
         }

         return allComponents;
      }
   }
}
