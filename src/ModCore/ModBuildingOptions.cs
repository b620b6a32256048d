/*
 * Holds the serialized settings a mod building supplies: accepted inputs, available recipes,
 * generated resources, heat support, worker count, and item generation with a frequency. [field:
 * SerializeField] lets Unity write the backing fields of the auto-properties while the setters
 * stay private.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ModCore
{
    /// <summary>
    /// What a mod building sets that shipped buildings keep on their prefab instead.
    /// </summary>
    [Serializable]
    public class ModBuildingOptions
    {
        [field: SerializeField] public bool BigInput { get; private set; }
        /// <summary>
        /// Both lists start empty rather than null, so a newly created options object always holds
        /// a list.
        /// </summary>
        [field: SerializeField] public List<ModResourceRequirement> AcceptedInputs { get; private set; } = new List<ModResourceRequirement>();
        [field: SerializeField] public List<ModResourceRequirement> AvailableRecipes { get; private set; } = new List<ModResourceRequirement>();
        [field: SerializeField] public GeneratedResources GeneratedResources { get; private set; }
        [field: SerializeField] public bool HeatSourceSupport { get; private set; }
        [field: SerializeField] public int WorkersRequired { get; private set; }
        [field: SerializeField] public bool GeneratesItems { get; private set; }
        [field: SerializeField] public int Frequency { get; private set; }
    }
}
