/*
 * Extension that tells whether a building type id is a Harbor, Bazaar or Gondola, and by default
 * also accepts their abandoned forms.
 */
using System.Collections.Generic;
using RensaTro.Enums;

public static class BuildingHelpers
{
    private static List<long> harborTypes = new List<long>() { (long)BuildingType.Harbor, (long)BuildingType.Bazaar, (long)BuildingType.Gondola };
    private static List<long> abandonedHarborTypes = new List<long>() { (long)BuildingType.HarborAbandoned, (long)BuildingType.BazaarAbandoned, (long)BuildingType.GondolaAbandoned };

    public static bool IsHarborBuilding(this long buildingTypeId, bool allowAbandoned = true)
    {
        // With allowAbandoned false, HarborAbandoned gives false while Harbor still gives true.
        return harborTypes.Contains(buildingTypeId) || (allowAbandoned && abandonedHarborTypes.Contains(buildingTypeId));
    }
}
