/*
 * Loads enabled mods and gathers their content definitions. Start creates the three lists. Load
 * then subscribes OnModLoaded to every enabled mod and starts its load. When a mod reports it has
 * loaded, its building, road and resource definition assets are added to the lists, and buildings
 * and roads are also registered with ResourceLoader. GetName searches the gathered resource
 * definitions for a display name. Load must not run before Start, because the lists are null until
 * then.
 */
using System.Collections.Generic;
using System.Linq;
using ModCore;
using ModTool;
using UnityEngine;

public class FIModManager : MonoSingleton<FIModManager>
{
    /// <summary>
    /// Filled only through OnModLoaded. Nothing here removes entries.
    /// </summary>
    public List<IBuildingDefinition> ModBuildings { get; set; }
    public List<IRoadDefinition> ModRoads { get; set; }
    public List<IResourceDefinition> ModItems { get; set; }
    
    private void Start()
    {
        ModBuildings = new List<IBuildingDefinition>();
        ModRoads = new List<IRoadDefinition>();
        ModItems = new List<IResourceDefinition>();
    }

    public void Load()
    {
        foreach (var mod in ModManager.mods.Where(m => m.isEnabled))
        {
            // The handler is attached before Load, so a Loaded event raised during Load itself is
            // still caught.
            mod.Loaded += OnModLoaded;
            mod.Load();
        }
    }

    private void OnModLoaded(Mod mod)
    {
        Debug.Log("Loaded Mod: " + mod.loadState + mod.name);
        
        var buildingDefinitionAssets = mod.GetAssets<ModBuildingDefinition>();
        Debug.Log("Found buildingDefinitionAssets: " + buildingDefinitionAssets.Length);
        foreach (var buildingDefinitionAsset in buildingDefinitionAssets)
        {
            ModBuildings.Add(buildingDefinitionAsset);
            // Passes the model of the first game model, or null when the definition has no game
            // models.
            ResourceLoader.RegisterCustomBuilding(buildingDefinitionAsset,
                buildingDefinitionAsset.GameModels.FirstOrDefault()?.model);
        }

        var roadDefinitionAssets = mod.GetAssets<ModRoadDefinition>();
        Debug.Log("Found roadDefinitionAssets: " + roadDefinitionAssets.Length);
        foreach (var roadDefinitionAsset in roadDefinitionAssets)
        {
            ModRoads.Add(roadDefinitionAsset);
            ResourceLoader.RegisterCustomRoad(roadDefinitionAsset,
                roadDefinitionAsset.GameModels.FirstOrDefault()?.model);
        }
        
        var itemDefinitionAssets = mod.GetAssets<ModResourceDefinition>();
        // Each resource asset is cast to IResourceDefinition so the whole set can be added in one
        // call.
        ModItems.AddRange(itemDefinitionAssets.Select(x => (IResourceDefinition)x));
        Debug.Log("Found itemDefinitionAssets: " + itemDefinitionAssets.Length);
        
        // Detaching the handler matters because Load attaches it again each time it runs. Without
        // this, one mod could end up with several handlers, and each asset would be added several
        // times.
        mod.Loaded -= OnModLoaded;
    }

    public string GetName(long itemId, long? materialId)
    {
        // An item matches in two ways. Its ItemTypeId can equal itemId and, when materialId is
        // given, its MaterialItemTypeIds can contain that material. Or its SpecificItemTypeId can
        // equal itemId, which ignores materialId. The first match wins, and the result is null
        // when nothing matches. For example, with itemId 7 and materialId 3, an entry with
        // ItemTypeId 7 and materials {3, 4} matches.
        return ModItems.FirstOrDefault(r => (r.Resource.ItemTypeId == itemId && (!materialId.HasValue || r.Resource.MaterialItemTypeIds.Any(m => m == materialId.Value))) || r.Resource.SpecificItemTypeId == itemId)?.Name;
    }
    
    public List<string> GetLoadedModNames()
    {
        // Unlike Load, this needs both the mod and its modInfo to be enabled. Each entry is
        // formatted as "author - name".
        return ModManager.mods
            .Where(m => m.isEnabled && m.modInfo.isEnabled)
            .Select(m => m.modInfo.author + " - " + m.modInfo.name)
            .ToList();
    }
}
