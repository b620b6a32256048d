/*
 * Declares a material with a name, a price modifier, a color and a localized name and description.
 */
using UnityEngine;

namespace ModCore
{
    public interface IResourceMaterialDefinition : IMaterialItemTypeId
    {
        string Name { get; }
        float PriceModifier { get; }
        Color Color { get; }
        string GetLocalizedName();
        string GetLocalizedDescription();
    }
}
