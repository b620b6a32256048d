/*
 * Reads the model or icon of one entry in a definition's GameModels, the first entry unless an
 * index is given.
 */
using ModCore;
using UnityEngine;

public static class GridTypeDefinitionExtensions
{
    public static GameObject GetGameModel(this IGridTypeDefinition definition, int modelIndex = 0) => definition.GameModels[modelIndex].model;

    public static Sprite GetSprite(this IGridTypeDefinition definition, int modelIndex = 0) => definition.GameModels[modelIndex].icon;
}
