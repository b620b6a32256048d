/*
 * Inverts the name and value pairs of three item-type sets into dictionaries from numeric id to
 * name, built once when the class is first used, and maps an id back to its name. An id missing
 * from the matching table yields the string "Invalid" rather than an exception.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro.Enums;

// Helper for converting between GUIDs & their enum counterparts

public static class EntityIdTranslator
{
    /// <summary>
    /// Keys are the pair values and values the names, so two names sharing one value make
    /// ToDictionary throw during static initialization.
    /// </summary>
    private static readonly Dictionary<long, string> ItemTypes =
        ItemType
        .GetKeyValuePairs()
        .ToDictionary(
            g => g.Value,
            g => g.Key
        );
    
    private static readonly Dictionary<long, string> SpecificItemTypes =
        SpecificItemType
        .GetKeyValuePairs()
        .ToDictionary(
            g => g.Value,
            g => g.Key
        );
    
    private static readonly Dictionary<long, string> MaterialItemTypes =
        MaterialItemType
        .GetKeyValuePairs()
        .ToDictionary(
            g => g.Value,
            g => g.Key
        );

    public static string TranslateGuidToItemType(long guid)
    {
        return ItemTypes.ContainsKey(guid) ? ItemTypes[guid] : "Invalid";
    }
    
    public static string TranslateGuidToSpecificItemType(long guid)
    {
        return SpecificItemTypes.ContainsKey(guid) ? SpecificItemTypes[guid] : "Invalid";
    }
    
    public static string TranslateGuidToMaterialItemType(long guid)
    {
        return MaterialItemTypes.ContainsKey(guid) ? MaterialItemTypes[guid] : "Invalid";
    }
}
