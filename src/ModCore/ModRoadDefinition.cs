using System;
using RensaTro.GridMap.Scripts;

namespace ModCore
{
    /// <summary>
    /// A road a mod adds; FIModManager finds a mod's roads by this type.
    /// </summary>
    [Serializable]
    public class ModRoadDefinition : RoadDefinition
    {
    }
}
