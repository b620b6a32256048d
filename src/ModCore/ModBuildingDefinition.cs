using System;
using RensaTro.GridMap.Scripts;
using UnityEngine;

namespace ModCore
{
    /// <summary>
    /// A building a mod adds. It re-implements IBuildingDefinition so that ModOptions, which
    /// shipped definitions leave null, comes from the mod's asset.
    /// </summary>
    [Serializable]
    public class ModBuildingDefinition : BuildingDefinition, IBuildingDefinition
    {
        [field: SerializeField] public new ModBuildingOptions ModOptions { get; private set; }
    }
}
