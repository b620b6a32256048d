/*
 * Declares a resource as the game lists it: its base item, its crafting recipes, a price and icons
 * keyed by minimum price.
 */
using System.Collections.Generic;

namespace ModCore
{
    public interface IResourceDefinition
    {
        string Name { get; }
        IResourceBase Resource { get; }
        bool Craftable { get; }
        bool HasComponents { get; }
        List<IResourceRecipe> Recipes { get; }
        float Price { get; }
        List<IResourceIcon> IconsForMinimumPrice { get; }
    }
}
