/*
 * Sets up a building whose buffers, recipes, worker spots and generated resources all come from a
 * definition supplied at runtime, rather than from fixed field values as in the other building
 * classes. Init must run first, because it is the only place in this class that fills these
 * members from the definition. Clicking the building loads one of two window prefabs, chosen by
 * heat-source support, and opens it. The window is then initialized with this building through a
 * callback.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.Pathfinding;
using ModCore;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using WorldEvent;
using BuildingType = RensaTro.Enums.BuildingType;
using ModResourceRequirement = ModCore.ModResourceRequirement;
using UI;
using UI.Windows.ModBaseBuilding;

namespace RensaTro.Buildings
{
    public class ModBaseBuilding : BaseBuilding
    {
        public override long BuildingTypeId { get; set; }

        /// <summary>
        /// Copies the type id and definition, then builds each buffer and list from the
        /// definition's ModOptions. With forWiki set, no child transforms are searched and the
        /// worker locations list stays empty.
        /// </summary>
        public void Init(IBuildingDefinition buildingDefinition, bool forWiki = false)
        {
            BuildingTypeId = buildingDefinition.BuildingTypeId;
            BuildingDefinition = buildingDefinition;
            // The third argument of both buffers is 8 when BigInput is set and 4 otherwise; input
            // and output always get the same value.
            int stackSize = buildingDefinition.ModOptions.BigInput ? 8 : 4;
            InputBuffer = new ResourceManager(false, 20, stackSize);
            OutputBuffer = new ResourceManager(false, 20, stackSize);
            _acceptedInputs = buildingDefinition.ModOptions.AcceptedInputs
                .Select(ResourceRequirement.FromIResourceRequirement)
                .ToList();
            _availableRecipes = buildingDefinition.ModOptions.AvailableRecipes
                .Select(ResourceRequirement.FromIResourceRequirement)
                .ToList();
            // Worker locations are the child transforms tagged "WorkerLocation". The null checks
            // fall back to an empty list so later code never sees null.
            workerLocations = forWiki ? new List<Transform>() : GetComponentsInChildren<Transform>()?.Where(c => c.CompareTag("WorkerLocation"))
                .ToList() ?? new List<Transform>();
            DontShowIfNotEnoughWorkers = new List<GameObject>();
            // A null GeneratedResources in the definition becomes an empty ModGeneratedResources,
            // so the conversion always gets an object.
            itemsThatCanBeGenerated = GeneratedResources.FromIGeneratedResources(buildingDefinition.ModOptions.GeneratedResources ?? new ModGeneratedResources());
            NightLights = new List<GameObject>();
        }

        public override void OnBuildingClicked()
        {
            // The prefab is loaded synchronously on the first click only and cached in
            // WindowPrefab. Because this happens before the pause check, a click in the pause menu
            // still caches it but opens no window.
            if (WindowPrefab == null)
            {
                if (HasHeatSourceSupport)
                {
                    WindowPrefab = Addressables
                        .LoadAssetAsync<GameObject>("Assets/Adressables/Prefabs/UI/Windows/ModBaseBuildingWithFuelWindow.prefab")
                        .WaitForCompletion();
                }
                else
                {
                    WindowPrefab = Addressables
                        .LoadAssetAsync<GameObject>("Assets/Adressables/Prefabs/UI/Windows/ModBaseBuildingWindow.prefab")
                        .WaitForCompletion();
                }
            }
            if (StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;
            WindowManager.Instance.SpawnWindow(this, WindowPrefab, UpdateBuildingWindow);
        }

        /// <summary>
        /// Callback for SpawnWindow: initializes whichever window type matches HasHeatSourceSupport
        /// with this building. A null window object is ignored.
        /// </summary>
        void UpdateBuildingWindow(GameObject go)
        {
            if (HasHeatSourceSupport)
            {
                if (go != null)
                {
                    go.GetComponent<ModBaseBuildingWithFuelWindow>().Initialize(this);
                }
            }
            else
            {
                go?.GetComponent<ModBaseBuildingWindow>().Initialize(this);
            }
        }
    }
}
