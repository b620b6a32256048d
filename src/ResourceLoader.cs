/*
 * Resolves building definitions and prefabs by key, first checking a static table of registered
 * custom entries and otherwise doing a blocking Addressables load. Custom buildings and roads are
 * registered into that table under asset-path keys built from their folder and name. Registration
 * also records the definition in IdTranslator and prepares the prefab by shrinking it and
 * switching its materials to the URP Lit shader. A custom entry is returned only if it was
 * registered before the lookup with the matching key.
 */
using System.Collections.Generic;
using RensaTro.Utils;
using ModCore;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class ResourceLoader
{
    /// <summary>
    /// Maps keys to registered definitions or prefabs; being static, entries last for the whole
    /// process and are never removed.
    /// </summary>
    private static Dictionary<string, object> customEntries = new Dictionary<string, object>();

    public static IBuildingDefinition LoadBuildingDefinition(string key)
    {
        if (customEntries.ContainsKey(key))
        {
            // The cast throws InvalidCastException if the key holds a prefab rather than a
            // building definition.
            return (IBuildingDefinition)customEntries[key];
        }
        
        var result = Addressables.LoadAssetAsync<IBuildingDefinition>(key);
        // WaitForCompletion blocks the calling thread until the asset has loaded.
        return result.WaitForCompletion();
    }

    public static GameObject LoadPrefab(string key)
    {
        if (customEntries.ContainsKey(key))
        {
            // A definition stored under this key would make this cast throw.
            return (GameObject)customEntries[key];
        }
        
        var result = Addressables.LoadAssetAsync<GameObject>(key);
        return result.WaitForCompletion();
    }

    public static void RegisterCustomBuilding(IBuildingDefinition buildingDefinition, GameObject prefab)
    {
        var idTranslator = IdTranslator.Instance;
        // This runs before the duplicate check, so it repeats on every call for the same
        // definition.
        idTranslator.AddTranslationDict(buildingDefinition);

        // A decor building named X gets the keys "Assets/Adressables/Buildings/Decor/X.asset" and
        // "Assets/Adressables/Prefabs/Buildings/Decor/X.prefab".
        var folderName = buildingDefinition.IsDecor ? "Buildings/Decor" : "Buildings";
        var prefabKeyDefinition =
            $"Assets/Adressables/{folderName}/{buildingDefinition.Name}.asset";
        // A name registered before keeps its first entries, so a later game reuses them as they are.
        if (customEntries.ContainsKey(prefabKeyDefinition)) return;
        customEntries.Add(prefabKeyDefinition, buildingDefinition);
        
        var prefabKeyObject =
            $"Assets/Adressables/Prefabs/{folderName}/{buildingDefinition.Name}.prefab";
        // Scales the prefab by 0.1 on its first registration, and edits the passed object in place.
        prefab.transform.localScale *= 0.1f;
        var renderers = prefab.GetComponentsInChildren<Renderer>();
        // The shader is looked up once and set on every shared material of every child renderer;
        // shared materials are assets, so other objects using them change too.
        var litShader = Shader.Find("Universal Render Pipeline/Lit");
        foreach (var renderer in renderers)
        foreach (var material in renderer.sharedMaterials)
            material.shader = litShader;

        customEntries.Add(prefabKeyObject, prefab);
    }

    public static void RegisterCustomRoad(IRoadDefinition roadDefinition, GameObject prefab)
    {
        var idTranslator = IdTranslator.Instance;
        idTranslator.AddTranslationDict(roadDefinition);

        // Roads always use the Roads folder. Keys, the duplicate check and prefab preparation
        // follow the building case, including the tenfold shrink.
        var folderName = "Roads";
        var prefabKeyDefinition =
            $"Assets/Adressables/{folderName}/{roadDefinition.Name}.asset";
        if (customEntries.ContainsKey(prefabKeyDefinition)) return;
        customEntries.Add(prefabKeyDefinition, roadDefinition);
        
        var prefabKeyObject =
            $"Assets/Adressables/Prefabs/{folderName}/{roadDefinition.Name}.prefab";
        prefab.transform.localScale *= 0.1f;
        var renderers = prefab.GetComponentsInChildren<Renderer>();
        var litShader = Shader.Find("Universal Render Pipeline/Lit");
        foreach (var renderer in renderers)
        foreach (var material in renderer.sharedMaterials)
            material.shader = litShader;

        customEntries.Add(prefabKeyObject, prefab);
    }
}
