/*
 * Turns mouse and keyboard input into selecting, inspecting and deleting objects on the building
 * grid. OnInputAction sends primary presses to area selection (drag with MultiSelect held), to
 * toggling one object (Repeat held on the press frame), or to a single click that opens a building
 * or a worker's attribute UI. Selected grid objects are kept in _multiSelectedObjects together
 * with the original materials of their child MeshRenderers, so they can be restored by index when
 * the selection is cleared or toggled off. The drag anchor is fixed on the first frame of a drag
 * and reset on release. Delete empties the covered cells and reshapes neighbouring roads and
 * decor, while TryDeleteBuilding and HandleDeleteSelectedBuildings guard it with rules that keep
 * required buildings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Enums;
using Events;
using RensaTro.Pathfinding;
using RensaTro.Utils;
using ModCore;
using Pathfinding;
using Pathfinding.CooperativePathfinding;
using UI.RadialMenu;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

namespace RensaTro.GridMap.Scripts.GridStrategies
{
    public class MouseStrategy : GridStrategyBase
    {
        /// <summary>
        /// Mask for the "Worker" physics layer, so the single-click raycast can only hit worker
        /// colliders.
        /// </summary>
        private readonly int _layeMask;

        /// <summary>
        /// Each selected grid object maps to one material array per child MeshRenderer, in
        /// GetComponentsInChildren order. Restoring pairs renderers with these arrays by index, so
        /// that order must be the same at selection and at restore.
        /// </summary>
        private Dictionary<GridBuilder.GridObject, List<Material[]>> _multiSelectedObjects;
        /// <summary>
        /// The grid cell where the current drag began, null when no drag is active.
        /// HandleAreaSelect assigns it with ??=, so only the first frame of a drag sets it.
        /// </summary>
        private int? startX;
        private int? startZ;
        /// <summary>
        /// Screen position at the start of the drag, used as one corner of the on-screen selection
        /// box.
        /// </summary>
        private Vector3? startMousePosition;
        /// <summary>
        /// Loaded synchronously in the constructor, because WaitForCompletion blocks until the
        /// asset is ready. It is copied into every material slot of a highlighted object.
        /// </summary>
        private Material _multiSelectMaterial;

        /// <summary>
        /// Set by TryDeleteBuilding after one building deletion and cleared when the secondary
        /// button is released, so one hold removes at most one such building.
        /// </summary>
        private bool mouseDown;

        private bool buildingDeleted;

        public MouseStrategy(GridBuilder gridBuilder) : base(gridBuilder)
        {
            _layeMask = LayerMask.GetMask("Worker");

            _multiSelectedObjects = new Dictionary<GridBuilder.GridObject, List<Material[]>>();

            _multiSelectMaterial = Addressables.LoadAssetAsync<Material>("Materials/MultiSelect").WaitForCompletion();
        }

        /// <summary>
        /// The checks are independent ifs, so one event can run several branches. For example, a
        /// secondary press can clear the selection while a Delete press in the same event also
        /// runs.
        /// </summary>
        public override void OnInputAction(object sender, InputActionEventArgs eventArgs)
        {
            if (eventArgs.MatchesButton(InputAction.InteractPrimary))
            {
                HandleSelection(eventArgs);
            }

            if (eventArgs.MatchesButtonUp(InputAction.InteractPrimary))
                HandleReleaseSelection();

            // A secondary press without Alternative held drops the multi-selection before the
            // radial menu check, so the menu never opens while stale highlights remain.
            if (eventArgs.MatchesButtonDown(InputAction.InteractSecondary)&& !eventArgs.MatchesButton(InputAction.Alternative))
            {
                ClearMultiSelection();
                HandleRadialMenuInteract();
            }

            if (eventArgs.MatchesButtonDown(InputAction.Delete))
                HandleDeleteSelectedBuildings();


            // Releasing secondary clears the delete guard so the next hold can delete again, and
            // tells listeners to drop their selection.
            if (eventArgs.MatchesButtonUp(InputAction.InteractSecondary))
            {
                if (buildingDeleted)
                    buildingDeleted = false;


                if (mouseDown)
                    mouseDown = false;

                EventManager.Instance.CallClearSelected();
            }
        }

        public override void Update()
        {
        }

        public override void ClearPreview()
        {
            ClearMultiSelection();
        }

        /// <summary>
        /// Clicks over UI are ignored. Otherwise the radial menu is closed first. MultiSelect takes
        /// priority over Repeat, and Repeat toggles only on the press frame, so holding the button
        /// does not flip the selection every event.
        /// </summary>
        private void HandleSelection(InputActionEventArgs eventArgs)
        {
            if(ControlsManager.IsMouseOverUI())
                return;
            
            RadialMenu.Instance.Close();
            
            if (eventArgs.MatchesButton(InputAction.MultiSelect))
            {
                HandleAreaSelect();
                return;
            }

            if (eventArgs.MatchesButton(InputAction.Repeat) &&
                eventArgs.MatchesButtonDown(InputAction.InteractPrimary))
            {
                HandleMultiSelect();
                return;
            }

            HandleSingleSelect();
        }

        /// <summary>
        /// Removes each building's selection marker, then writes the stored arrays back onto the
        /// renderers by index before emptying the dictionary.
        /// </summary>
        private void ClearMultiSelection()
        {
            foreach (var gridObject in _multiSelectedObjects)
            {
                var building = gridObject.Key.Instance?.GetComponent<BaseBuilding>();

                if (building != null)
                    building.ClearSelectionMarker();

                foreach (var matIndex in gridObject.Key.Instance.GetComponentsInChildren<MeshRenderer>()
                             .Select((value, index) => (value, index)))
                {
                    matIndex.value.materials = _multiSelectedObjects[gridObject.Key][matIndex.index];
                }
            }

            _multiSelectedObjects.Clear();
        }

        /// <summary>
        /// Runs on every primary event while MultiSelect is held and rebuilds the selection from
        /// scratch each time. Example: a drag that started at (5,8) with the cursor now at (2,10)
        /// gives x 2..5 and z 8..10, which is 4×3 = 12 cells.
        /// </summary>
        private void HandleAreaSelect()
        {
            startMousePosition ??= (Vector3)MonoSingleton<ControlsManager>.Instance.GetMousePosition();

            var gridPosition = GetGridPosition();

            startX ??= gridPosition.x;
            startZ ??= gridPosition.z;

            var currentX = gridPosition.x;
            var currentZ = gridPosition.z;

            // Determine the range of x and z values
            int minX = Math.Min(startX.Value, currentX);
            int maxX = Math.Max(startX.Value, currentX);
            int minZ = Math.Min(startZ.Value, currentZ);
            int maxZ = Math.Max(startZ.Value, currentZ);

            SelectionBox.Instance.SetSelectionBox(startMousePosition.Value, (Vector3)MonoSingleton<ControlsManager>.Instance.GetMousePosition());
            SelectionBox.Instance.SetSelectionBoxState(true);

            var bounds = new List<GridBuilder.GridObject>();

            // Iterate the range
            for (int x = minX; x <= maxX; x++)
            {
                for (int z = minZ; z <= maxZ; z++)
                {
                    var gridObject = gridBuilder.grid.GetGridObject(x, z);
                    bounds.Add(gridObject);
                }
            }

            // Restoring the old highlight first lets cells that left the rectangle lose their
            // highlight. It also means the arrays saved below are real originals and not the
            // highlight material.
            ClearMultiSelection();

            // A building that covers several cells returns the same GridObject for each of them,
            // so Distinct keeps one entry per building. Where drops cells with no spawned
            // instance.
            foreach (var building in bounds.Where(b => b.Instance).Distinct().ToList())
            {
                foreach (var meshRenderer in building.Instance.GetComponentsInChildren<MeshRenderer>())
                {
                    if (!_multiSelectedObjects.ContainsKey(building))
                        _multiSelectedObjects[building] = new List<Material[]>();

                    _multiSelectedObjects[building].Add(meshRenderer.materials);

                    // The slot count is taken from sharedMaterials so every slot on the renderer
                    // receives the highlight material.
                    int materialCount = meshRenderer.sharedMaterials.Length;
                    meshRenderer.materials = Enumerable.Repeat(_multiSelectMaterial, materialCount).ToArray();
                }


                var baseBuilding = building.Instance?.GetComponent<BaseBuilding>();

                if (baseBuilding == null)
                    continue;

                baseBuilding.SetSelectionMarker(false);
            }
        }

        /// <summary>
        /// Acts as a toggle. The first press on an object saves its materials and highlights it,
        /// and a second press restores them by index and removes it from the selection.
        /// </summary>
        private void HandleMultiSelect()
        {
            var gridObject = GetGridObject();

            if (gridObject == null || !gridObject.Instance)
                return;

            var building = gridObject.Instance?.GetComponent<BaseBuilding>();

            if (!_multiSelectedObjects.Keys.Contains(gridObject))
            {
                // Add new entry
                _multiSelectedObjects.Add(gridObject, new List<Material[]>());

                // Create injected material
                foreach (var meshRenderer in gridObject.Instance.GetComponentsInChildren<MeshRenderer>())
                {
                    _multiSelectedObjects[gridObject].Add(meshRenderer.materials);

                    int materialCount = meshRenderer.sharedMaterials.Length;
                    meshRenderer.materials = Enumerable.Repeat(_multiSelectMaterial, materialCount).ToArray();
                }

                building?.SetSelectionMarker(false);
            }
            else
            {
                foreach (var matIndex in gridObject.Instance.GetComponentsInChildren<MeshRenderer>()
                             .Select((value, index) => (value, index)))
                {
                    matIndex.value.materials = _multiSelectedObjects[gridObject][matIndex.index];
                }

                _multiSelectedObjects.Remove(gridObject);


                building?.ClearSelectionMarker();
            }
        }


        /// <summary>
        /// A plain click ends any multi-selection: highlights and markers are restored and the drag
        /// anchor is reset before the click is handled.
        /// </summary>
        private void HandleSingleSelect()
        {
            foreach (var gridObject in _multiSelectedObjects)
            {
                var building = gridObject.Key.Instance?.GetComponent<BaseBuilding>();

                if (building != null)
                    building.ClearSelectionMarker();

                foreach (var matIndex in gridObject.Key
                             .Instance
                             .GetComponentsInChildren<MeshRenderer>()
                             .Select((value, index) => (value, index)))
                {
                    matIndex.value.materials = _multiSelectedObjects[gridObject.Key][matIndex.index];
                }

                startX = null;
                startZ = null;
                startMousePosition = null;
            }

            _multiSelectedObjects.Clear();

            var gameState = StateManager.Instance().CurrentState;

            // Clicks act only in the overworld or menu states. A building under the cursor wins;
            // otherwise a ray on the worker layer opens the worker UI, but only for a worker that
            // has targets.
            if (gameState is GameState.OVERWORLD or GameState.IN_MENU)
            {
                if (TryClickBuilding())
                    return;

                var ray = Camera.main.ScreenPointToRay(MonoSingleton<ControlsManager>.Instance.GetMousePosition());
                if (Physics.Raycast(ray, out var hit, Mathf.Infinity, _layeMask))
                {
                    var go = hit.collider.gameObject;
                    var workerController = go.GetComponent<WorkerController>();

                    if (workerController == null || !workerController.targets.Any())
                        return;

                    WorkerAttributeUI.Instance.OpenUI(workerController, go.transform);
                }
            }
        }

        /// <summary>
        /// Ends a drag by forgetting the anchor and hiding the selection box, so the next
        /// MultiSelect press starts a new rectangle.
        /// </summary>
        private void HandleReleaseSelection()
        {
            startX = null;
            startZ = null;
            startMousePosition = null;

            SelectionBox.Instance.SetSelectionBoxState(false);
        }

        public bool TryClickBuilding()
        {
            var building = GetBaseBuilding();

            if (!building)
                return false;

            building.OnBuildingClicked();
            return true;
        }

        /// <summary>
        /// Returns a building only on the frame the primary button went down, so TryClickBuilding
        /// fires once per click rather than every event while the button is held.
        /// </summary>
        public BaseBuilding GetBaseBuilding()
        {
            if (MonoSingleton<ControlsManager>.Instance.Get(InputAction.InteractPrimary, InputActionType.ButtonDown))
            {
                var go = GetGridObject()?.Instance;

                if (go == null)
                    return null;

                return go.GetComponent<BaseBuilding>();
            }

            return null;
        }

        private GridBuilder.GridObject GetGridObject()
        {
            var gridPosition = GetGridPosition();

            return gridBuilder.grid.GetGridObject(gridPosition.x, gridPosition.z);
        }

        /// <summary>
        /// The building-deleted event fires only for non-decor building definitions, and any open
        /// window for the building is closed first. Each covered cell is then replaced with an
        /// empty 1×1 object facing down, on the building layer or the road layer depending on the
        /// definition. Example: a 2×3 object at (4,7) resets x 4..5 and z 7..9, which is six cells.
        /// </summary>
        public void Delete(GridBuilder.GridObject gridObject)
        {
            if (gridObject.GridTypeDefinition is IBuildingDefinition building &&
                building.IsDecor == false)
            {
                if (WindowManager.Instance.AnyWindowOpen() &&
                    gridObject.Instance?.GetComponent<BaseBuilding>())
                {
                    WindowManager.Instance.WindowDestroyed(gridObject.Instance.GetComponent<BaseBuilding>()._id);
                }

                EventManager.Instance.CallBuildingDeletedEvent(gridObject);
            }

            RoadStrategy roadStrategy = new RoadStrategy(gridBuilder, null, 0);

            DecorStrategy decorStrategy = null;

            if (gridObject.GridTypeDefinition is IBuildingDefinition b && b.IsConnectableDecor)
                decorStrategy = new DecorStrategy(gridBuilder, (IBuildingDefinition)gridObject.GridTypeDefinition, 0);


            for (int x = gridObject.StartX; x < gridObject.StartX + gridObject.Width; x++)
            {
                for (int z = gridObject.StartZ; z < gridObject.StartZ + gridObject.Height; z++)
                {
                    if (gridObject.GridTypeDefinition is IBuildingDefinition)
                    {
                        gridBuilder.grid.SetGridObjectBuilding(x, z, new GridBuilder.GridObject(gridBuilder.grid,
                            x,
                            z,
                            null,
                            0,
                            Facing.Down,
                            1,
                            1));
                    }
                    else
                    {
                        gridBuilder.grid.SetGridObjectRoad(x, z, new GridBuilder.GridObject(gridBuilder.grid,
                            x,
                            z,
                            null,
                            0,
                            Facing.Down,
                            1,
                            1));
                    }

                    // Road rotations are recomputed for every cleared cell so that neighbouring
                    // road pieces reshape around the gap. Decor rotations are recomputed only when
                    // connectable decor was removed.
                    roadStrategy.ApplyRoadRotations(x, z);
                    decorStrategy?.ApplyDecorRotations(x, z);
                }
            }

            if (decorStrategy != null)
            {
                decorStrategy.CleanUp();
            }


            roadStrategy.CleanUp();

            // Roads are also removed from the pathfinding space and time maps, keyed by their
            // start cell.
            if (gridObject.GridTypeDefinition is IRoadDefinition)
            {
                EventManager.Instance.CallRoadDeletedEvent(gridObject.StartX, gridObject.StartZ);

                PathFinderMapUtils.RemoveRoadFromSpaceAndTimeMaps(gridObject.StartX, gridObject.StartZ);
            }

            // The instance is destroyed last, through the GridBuilder, after the grid cells and
            // their neighbours have been updated.
            Destroy(gridObject.Instance);
        }

        public void TryDeleteBuilding(GridBuilder.GridObject gridObject)
        {
            if (gridObject == null || gridObject.Instance == null)
                return;

            // Only buildings that are not connectable decor are limited to one deletion per
            // secondary hold. Connectable decor skips this guard and can be removed repeatedly in
            // one hold.
            if (gridObject.GridTypeDefinition is IBuildingDefinition buildingDefinition &&
                buildingDefinition.IsConnectableDecor == false)
            {
                if (mouseDown)
                    return;

                mouseDown = true;
            }

            if (gridObject.GridTypeDefinition is IBuildingDefinition building)
            {
                if (building.BuildingTypeId == BuildingType.RecreationArea &&
                    RecreationAreaManager.Instance.GetRecreationAreaCount() <= 1)
                {
                    ToastManager.Instance.ShowToast(ToastType.WARNING,
                        LocalisationSystem.GetLocalisedValue("toast_error_onerecreationarearequired"), 10);

                    return;
                }

                // Deletion is refused when the hired workers exceed the maximum minus one
                // recreation area's share.
                if (building.BuildingTypeId == BuildingType.RecreationArea &&
                    WorkerManager.Instance.GetHiredWorkers() >
                    WorkerManager.Instance.GetMaxWorkers() - WorkerManager.WorkersPerRecreationArea)
                {
                    ToastManager.Instance.ShowToast(ToastType.WARNING,
                        LocalisationSystem.GetLocalisedValue("toast_error_notenoughrecreationareaforworkercount"),
                        10);
                    return;
                }

                if (building.BuildingTypeId == BuildingType.Harbor ||
                    building.BuildingTypeId == BuildingType.HarborAbandoned)
                {
                    ToastManager.Instance.ShowToast(ToastType.WARNING,
                        LocalisationSystem.GetLocalisedValue("toast_error_harborrequired"), 10);
                    return;
                }

                // Counts every marketplace on the grid, so deleting the last one is refused.
                if (building.BuildingTypeId == BuildingType.Marketplace
                    && gridBuilder.grid.GetAllGridObjectsBuildingsEnumerable()
                        .Count(x =>
                            x.GridTypeDefinition is BuildingDefinition b &&
                            b.BuildingTypeId == BuildingType.Marketplace) <= 1)
                {
                    ToastManager.Instance.ShowToast(ToastType.WARNING,
                        LocalisationSystem.GetLocalisedValue("toast_error_onemarketplacerequired"), 10);
                    return;
                }
                // A woodsaw cannot be deleted while its building unlock has not been gained.
                if (building.BuildingTypeId == BuildingType.Woodsaw && !UnlockablesManager.Instance.HasUnlockedBuilding(building.Name))
                {
                    ToastManager.Instance.ShowToast(ToastType.WARNING,LocalisationSystem.GetLocalisedValue("toast_error_onewoodsawuntilresearched"),10);
                    
                    return;
                }
            }

            Delete(gridObject);

            MonoSingleton<CursorManager>.Instance.HoverBuilding = false;
        }

        /// <summary>
        /// All-or-nothing deletion of the multi-selection. Any selected harbor, bazaar or gondola,
        /// including the abandoned variants, blocks the whole batch. Recreation areas, marketplaces
        /// and woodsaws are blocked when the selection covers every existing one. Example: with 2
        /// marketplaces on the grid, selecting both gives 2 &gt;= 2 and is refused, while selecting
        /// one is allowed. Every failing check shows its toast before returning, so several
        /// warnings can appear at once.
        /// </summary>
        private void HandleDeleteSelectedBuildings()
        {
            var recArea = _multiSelectedObjects.Keys.Count(gridObject =>
                gridObject.GridTypeDefinition is IBuildingDefinition building &&
                building.BuildingTypeId == BuildingType.RecreationArea);

            var market = _multiSelectedObjects.Keys.Count(gridObject =>
                gridObject.GridTypeDefinition is IBuildingDefinition building &&
                building.BuildingTypeId == BuildingType.Marketplace);
            
            var saw = _multiSelectedObjects.Keys.Count(gridObject =>
                gridObject.GridTypeDefinition is IBuildingDefinition building &&
                (building.BuildingTypeId == BuildingType.Woodsaw));
            
            var harbor = _multiSelectedObjects.Keys.Count(gridObject =>
                gridObject.GridTypeDefinition is IBuildingDefinition building &&
                (building.BuildingTypeId == BuildingType.Harbor ||
                 building.BuildingTypeId == BuildingType.HarborAbandoned ||
                 building.BuildingTypeId == BuildingType.Bazaar ||
                 building.BuildingTypeId == BuildingType.BazaarAbandoned ||
                 building.BuildingTypeId == BuildingType.Gondola ||
                 building.BuildingTypeId == BuildingType.GondolaAbandoned));

            var valid = true;

            if (harbor != 0)
            {
                ToastManager.Instance.ShowToast(ToastType.WARNING,
                    LocalisationSystem.GetLocalisedValue("toast_error_harborrequired"), 10);
                valid = false;
            }

            if (recArea != 0 && recArea >= RecreationAreaManager.Instance.GetRecreationAreaCount())
            {
                ToastManager.Instance.ShowToast(ToastType.WARNING,
                    LocalisationSystem.GetLocalisedValue("toast_error_onerecreationarearequired"), 10);
                valid = false;
            }

            if (market != 0 && market >= gridBuilder.GetCountForBuildingType(BuildingType.Marketplace))
            {
                ToastManager.Instance.ShowToast(ToastType.WARNING,
                    LocalisationSystem.GetLocalisedValue("toast_error_onemarketplacerequired"), 10);
                valid = false;
            }
            
            if (saw != 0 && saw >= gridBuilder.GetCountForBuildingType(BuildingType.Woodsaw))
            {
                ToastManager.Instance.ShowToast(ToastType.WARNING,
                    LocalisationSystem.GetLocalisedValue("toast_error_onemarketplacerequired"), 10);
                valid = false;
            }

            // The removable check runs only when the earlier checks passed, so its toast is not
            // stacked on top of theirs.
            if (valid)
            {
                bool hasNonRemovable = _multiSelectedObjects.Keys.Any(x =>
                    x.GridTypeDefinition is IBuildingDefinition building && !building.CanBeRemoved);

                if (hasNonRemovable)
                {
                    ToastManager.Instance.ShowToast(ToastType.WARNING,
                        LocalisationSystem.GetLocalisedValue("toast_error_oneormorebuildingscannotberemoved"), 10);
                    valid = false;
                }
            }

            if (!valid)
                return;

            // These deletions skip TryDeleteBuilding's guards, because the checks above already
            // covered the batch.
            foreach (var gridObject in _multiSelectedObjects.Keys)
            {
                Delete(gridObject);
            }

            _multiSelectedObjects.Clear();
        }
    }
}
