using System;

namespace ModCore
{
    /// <summary>
    /// The resources a mod building generates; ModBaseBuilding gives a definition that sets none an
    /// empty one.
    /// </summary>
    [Serializable]
    public class ModGeneratedResources : GeneratedResources
    {
    }
}
