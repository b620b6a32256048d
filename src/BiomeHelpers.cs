/*
 * Picks the shipment building pair for the level stored in the current save's game options, and
 * strips the other biomes' harbor, bazaar and gondola buildings from a building sequence. Building
 * types outside those six pass through.
 */
using RensaTro;
using RensaTro.Enums;
using RensaTro.SaveSystem;
using ModCore;
using System.Collections.Generic;
using System.Linq;

public static class BiomeHelpers
{
    private static List<BuildingType> allHarborBuildings = new List<BuildingType>() { BuildingType.Bazaar, BuildingType.BazaarAbandoned, BuildingType.Harbor, BuildingType.HarborAbandoned, BuildingType.Gondola, BuildingType.GondolaAbandoned };

    public static BuildingType GetShipmentBuildingForCurrentBiome()
    {
        // Plains, Islands and any unlisted level all map to the harbor.
        return SaveData.Current.profile.gameOptions.Level switch
        {
            Scenes.Plains => BuildingType.Harbor,
            Scenes.SnowyPeaks => BuildingType.Gondola,
            Scenes.Islands => BuildingType.Harbor,
            Scenes.Desert => BuildingType.Bazaar,
            _ => BuildingType.Harbor,
        };
    }

    public static BuildingType GetAbandonedShipmentBuildingForCurrentBiome()
    {
        return SaveData.Current.profile.gameOptions.Level switch
        {
            Scenes.Plains => BuildingType.HarborAbandoned,
            Scenes.SnowyPeaks => BuildingType.GondolaAbandoned,
            Scenes.Islands => BuildingType.HarborAbandoned,
            Scenes.Desert => BuildingType.BazaarAbandoned,
            _ => BuildingType.HarborAbandoned,
        };
    }

   

    public static IEnumerable<IBuildingDefinition> FilterOutInvalidShipmentBuildingsForCurrentBiome(this IEnumerable<IBuildingDefinition> source)
    {
        // The array is built when the filter is called, so the biome is read at that moment. For
        // Desert this leaves the four harbor and gondola types to remove.
        var buildingsToRemove = allHarborBuildings.Except(new []
        {
            GetShipmentBuildingForCurrentBiome(),
            GetAbandonedShipmentBuildingForCurrentBiome(),
        });

        // Keeps each definition whose type matches none of the removed ones, and is evaluated
        // lazily.
        return source.Where(x => buildingsToRemove.All(b => b != x.BuildingTypeId));
    }
}
