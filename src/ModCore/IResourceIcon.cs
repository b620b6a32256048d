/*
 * Pairs an icon sprite with a minimum price, as listed in
 * IResourceDefinition.IconsForMinimumPrice.
 */
using UnityEngine;

namespace ModCore
{
    public interface IResourceIcon
    {
        int MinimumPrice { get; }
        Sprite Sprite { get; }
    }
}
