/*
 * Inspector-edited asset describing one road type: cost, traffic capacity, bridge permission,
 * model variants, and meshes for standalone, end, corner and straight pieces. Serialized backing
 * fields keep the properties read-only to code, and two helpers look up localized text.
 */
using ModCore;
using System.Collections.Generic;
using UnityEngine;

namespace RensaTro.GridMap.Scripts
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Road", menuName = "RensaTro/Road")]
    public class RoadDefinition : ScriptableObject, IRoadDefinition
    {
        /// <summary>
        /// Uses the asset's Unity object name, which also forms the localisation keys.
        /// </summary>
        public string Name => name;

        [field: Tooltip(
            "Key: sprite to show. Value: model to use. Dimensions have to be the same for all models.")]
        [field: SerializeField]
        public List<ModelDefinition> GameModels { get; private set; }

        [field: SerializeField] public long RoadTypeId { get; private set; }

        [field: SerializeField] public int GoldCost { get; private set; }

        [field: SerializeField] public int TrafficCapacity { get; private set; }
        
        [field: SerializeField] public bool BridgeAllowed { get; private set; }

        [field: SerializeField] public Mesh StandaloneMesh { get; private set; }
        [field: SerializeField] public Mesh EndMesh { get; private set; }
        [field: SerializeField] public Mesh CornerMesh { get; private set; }
        [field: SerializeField] public Mesh StraightMesh { get; private set; }

        [field: SerializeField] public bool ShowInBuildingBar { get; private set; }

        [field: SerializeField] public bool HasToBeUnlocked { get; private set; }

        /// <summary>
        /// The key is the lowercased asset name with a road_ prefix, so an asset named Gravel looks
        /// up road_gravel.
        /// </summary>
        public string GetLocalizedName()
        {
            return LocalisationSystem.GetLocalisedValue($"road_{Name.ToLower()}");
        }

        /// <summary>
        /// Same pattern with the road_description_ prefix.
        /// </summary>
        public string GetLocalizedDescription()
        {
            return LocalisationSystem.GetLocalisedValue($"road_description_{Name.ToLower()}");
        }
    }
}
