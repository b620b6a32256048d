/*
 * Declares one recipe: its required and optional inputs, ticks per item, output quantity, the
 * building that makes it, any heat need and an optional material override.
 */
using System.Collections.Generic;

namespace ModCore
{
    public interface IResourceRecipe
    {
        List<IResourceRequirement> Requirements { get; }
        List<IResourceRequirement> Optionals { get; }
        int TicksToCompleteItem { get; }
        bool HeatSourceRequired { get; }
        int OutputQuantity { get; }
        long BuildingTypeId { get; }
        bool OverrideMaterial { get; }
        long MaterialItemTypeId { get; }
    }
}
