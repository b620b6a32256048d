using System.Collections.Generic;

namespace ModCore
{
    /// <summary>
    /// What buildings and roads share on the grid.
    /// </summary>
    public interface IGridTypeDefinition
    {
        string Name { get; }
        List<ModelDefinition> GameModels { get; }
        bool HasToBeUnlocked { get; }
        string GetLocalizedName();
        string GetLocalizedDescription();
    }
}
