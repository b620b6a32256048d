/*
 * Maps numeric type IDs to display names for roads, buildings, decor, resources, materials and
 * wildcards. The dictionary is built on the first lookup or addition. Each definition set is
 * loaded from Addressables by label intersection, and the build blocks until each load completes.
 * A later entry with the same ID overwrites an earlier one, and the Add methods register or
 * replace single entries afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using ModCore;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace RensaTro.Utils
{
    public class IdTranslator : MonoSingleton<IdTranslator>
    {
        /// <summary>
        /// Null until InitializeIfNeeded runs; code that reads this public field directly bypasses
        /// the lazy build.
        /// </summary>
        public Dictionary<long, string> IdTranslationDict;

        public string GetNameForId(long id)
        {
            // Returns an empty string both for unknown IDs and for IDs mapped to a null name.
            return Contains(id) ? IdTranslationDict[id] ?? string.Empty : string.Empty;
        }

        public bool Contains(long id)
        {
            InitializeIfNeeded();
            return IdTranslationDict.ContainsKey(id);
        }

        private void InitializeIfNeeded()
        {
            // The null check is the only guard, so the build runs once. Every load below completes
            // synchronously through WaitForCompletion, which stalls the calling frame.
            if (IdTranslationDict != null)
            {
                return;
            }

            IdTranslationDict = new Dictionary<long, string>();
            // Intersection mode keeps only assets that carry every listed label, here both roads
            // and so; the per-asset callback does nothing.
            AsyncOperationHandle<IList<IRoadDefinition>> roads = Addressables.LoadAssetsAsync<IRoadDefinition>(new List<string>
            {
                "roads",
                "so"
            }, def => { }, Addressables.MergeMode.Intersection);
            var loadRoads = roads.WaitForCompletion();
            var roadDefinitions = loadRoads.ToList();
            foreach (var roadDefinition in roadDefinitions)
            {
                IdTranslationDict[roadDefinition.RoadTypeId] = roadDefinition.Name;
            }

            AsyncOperationHandle<IList<IBuildingDefinition>> buildingDefinitions =
                Addressables.LoadAssetsAsync<IBuildingDefinition>(new List<string>
                {
                    "buildings",
                    "so"
                }, def => { }, Addressables.MergeMode.Intersection);
            var loadBuildings = buildingDefinitions.WaitForCompletion();
            var buildings = loadBuildings.ToList();
            foreach (var buildingDefinition in buildings)
            {
                IdTranslationDict[buildingDefinition.BuildingTypeId] = buildingDefinition.Name;
            }

            // Decor is loaded as building definitions and keyed by BuildingTypeId, so a decor ID
            // equal to a building ID replaces that building's name.
            buildingDefinitions = Addressables.LoadAssetsAsync<IBuildingDefinition>(new List<string>
            {
                "decor",
                "so"
            }, def => { }, Addressables.MergeMode.Intersection);

            var loadDecors = buildingDefinitions.WaitForCompletion();
            var decors = loadDecors.ToList();
            foreach (var decorDefinition in decors)
            {
                IdTranslationDict[decorDefinition.BuildingTypeId] = decorDefinition.Name;
            }

            AsyncOperationHandle<IList<IResourceDefinition>> resDef =
                Addressables.LoadAssetsAsync<IResourceDefinition>(new List<string>
                {
                    "items",
                    "so",
                    "resource"
                }, def => { }, Addressables.MergeMode.Intersection);
            var loadResourceDefinitions = resDef.WaitForCompletion();
            var resourceDefinitions = loadResourceDefinitions.ToList();
            foreach (var resourceDefinition in resourceDefinitions)
            {
                // Skips entries without a Resource. Combined resources are keyed by ItemTypeId and
                // the others by SpecificItemTypeId.
                if (resourceDefinition.Resource == null)
                {
                    continue;
                }

                if (resourceDefinition.Resource.Combined)
                {
                    IdTranslationDict[resourceDefinition.Resource.ItemTypeId] = resourceDefinition.Name;
                }
                else
                {
                    IdTranslationDict[resourceDefinition.Resource.SpecificItemTypeId] = resourceDefinition.Name;
                }
            }

            AsyncOperationHandle<IList<IResourceMaterialDefinition>> matDef =
                Addressables.LoadAssetsAsync<IResourceMaterialDefinition>(new List<string>
                {
                    "items",
                    "so",
                    "material"
                }, def => { }, Addressables.MergeMode.Intersection);
            var loadMaterialDefinitions = matDef.WaitForCompletion();
            var materialDefinitions = loadMaterialDefinitions.ToList();
            foreach (var materialDefinition in materialDefinitions)
            {
                IdTranslationDict[materialDefinition.MaterialItemTypeId] = materialDefinition.Name;
            }

            AsyncOperationHandle<IList<IResourceWildCardDefinition>> wildDef =
                Addressables.LoadAssetsAsync<IResourceWildCardDefinition>(new List<string>
                {
                    "items",
                    "so",
                    "wildcard"
                }, def => { }, Addressables.MergeMode.Intersection);
            var loadWildCardDefinitions = wildDef.WaitForCompletion();
            var wildCardDefinitions = loadWildCardDefinitions.ToList();
            foreach (var wildCardDefinition in wildCardDefinitions)
            {
                IdTranslationDict[wildCardDefinition.SpecificItemTypeId] = wildCardDefinition.Name;
            }
        }

        public void AddTranslationDict(IBuildingDefinition definition)
        {
            // Building the full set first matters: otherwise the dictionary would exist with only
            // this entry and the lazy build would be skipped.
            InitializeIfNeeded();
            IdTranslationDict[definition.BuildingTypeId] = definition.Name;
        }

        public void AddTranslationDict(IRoadDefinition definition)
        {
            InitializeIfNeeded();
            IdTranslationDict[definition.RoadTypeId] = definition.Name;
        }
    }
}
