/*
 * Owns the placement grid and routes per-frame updates and input to one active grid strategy. The
 * strategy is chosen from the item currently selected: roads, connectable decor, other buildings,
 * a building being moved, or plain mouse interaction when nothing is selected. Initialize must run
 * first; it builds the Grid, subscribes to the event manager and sets the flag that lets Update
 * and input reach the strategy. Saving walks the building and road layers into GridObjectPreset
 * records. Loading replays those records through short-lived strategies that place each object and
 * are cleaned up at once.
 */
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts.GridStrategies;
using RensaTro.SaveSystem;
using RensaTro.Utils;
using ModCore;
using Pathfinding.CooperativePathfinding;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;

namespace RensaTro.GridMap.Scripts
{
    public class GridBuilder : MonoBehaviour, ISaveSystemEntity
    {
        /// <summary>
        /// FormerlySerializedAs lets Unity read values stored under the old field name tweenTime,
        /// so existing scenes and prefabs keep their setting.
        /// </summary>
        [FormerlySerializedAs("tweenTime")]
        public float TweenTime = 0.1f;

        /// <summary>
        /// The strategy that receives Update and input; it is replaced by ChooseStrategy or the
        /// movement handler and stays null until ChooseStrategy first runs.
        /// </summary>
        private IGridStrategy selectedGridStrategy;

        /// <summary>
        /// Item picked for placement or movement; null means nothing is selected, and
        /// ChooseStrategy then falls back to MouseStrategy.
        /// </summary>
        private IGridTypeDefinition SelectedModelType { get; set; }
        private int SelectedModelIndex { get; set; }
        /// <summary>
        /// Set at the end of Initialize; until then Update and input skip the building, moving and
        /// overworld path.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// Null until Initialize runs; OnSave checks for this and returns an empty list.
        /// </summary>
        public Grid grid;

        /// <summary>
        /// Grid sizes arrive as floats and are truncated to int, so 50.9 gives 50 cells. The
        /// strategy is chosen before the grid exists; with nothing selected this is the default
        /// MouseStrategy. worldOffsetY becomes the world z coordinate.
        /// </summary>
        public void Initialize(float worldOffsetX, float worldOffsetY, float gridWidth = 50, float gridHeight = 50, int cellSize = 1)
        {
            ChooseStrategy();

            gameObject.transform.position = new Vector3(worldOffsetX, 0, worldOffsetY);

            grid = new Grid((int)gridWidth, (int)gridHeight, cellSize, new Vector3(0, 0, 0), (g, x, y) => new GridObject(g, x, y));
            // Handlers are attached only after the grid is created, so selection and input events
            // never reach a missing grid.
            MonoSingleton<EventManager>.Instance.SelectedGridItemForPlacement += OnSelectedGridItemForPlacement;
            MonoSingleton<EventManager>.Instance.SelectedGridItemForMovement += OnSelectedGridItemForMovement;
            MonoSingleton<EventManager>.Instance.InputAction += OnInputAction;

            UnitController.Instance.Initialize((int)gridWidth, (int)gridHeight, 10);
            TutorialManager.Instance.CheckProgress();
            // With permanent grid lines the grid is shown once here; ChooseStrategy only toggles
            // it under the AUTO setting.
            if (GameOptionsManager.Instance.GridLines == GridLineSettings.PERMANENT)
            {
                World.Instance.ShowGrid(true);
            }

            isInitialized = true;
        }

        /// <summary>
        /// Detaches the input handler from the event manager when this component is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            MonoSingleton<EventManager>.Instance.InputAction -= OnInputAction;
        }

        // Update is called once per frame
        void Update()
        {
            // In building, moving or overworld state the active strategy updates and the method
            // returns; in any other state only a MouseStrategy is updated, and only while in
            // IN_MENU.
            if (selectedGridStrategy != null && isInitialized)
            {
                switch (StateManager.Instance().CurrentState)
                {
                    case GameState.BUILDING:
                    case GameState.MOVING_BUILDING:
                    case GameState.OVERWORLD:
                        selectedGridStrategy.Update();
                        return;
                }
            }

            if (selectedGridStrategy is MouseStrategy mouseStrategy)
            {
                if (StateManager.Instance().CurrentState == GameState.IN_MENU)
                {
                    mouseStrategy.Update();
                }
            }
        }

        /// <summary>
        /// Mirrors Update: in the three active states, input goes to the strategy unless a
        /// confirmation dialog is open. With a dialog open the switch breaks and falls to the menu
        /// branch, which acts only in IN_MENU, so the input is dropped.
        /// </summary>
        private void OnInputAction(object sender, Events.InputActionEventArgs eventArgs)
        {
            if (selectedGridStrategy != null && isInitialized)
            {
                switch (StateManager.Instance().CurrentState)
                {
                    case GameState.BUILDING:
                    case GameState.MOVING_BUILDING:
                    case GameState.OVERWORLD:
                        if (MonoSingleton<ConfirmationDialogManager>.Instance.IsDialogOpen == false)
                        {
                            selectedGridStrategy.OnInputAction(sender, eventArgs);
                            return;
                        }
                        break;
                }
            }

            if (selectedGridStrategy is MouseStrategy mouseStrategy)
            {
                if (StateManager.Instance().CurrentState == GameState.IN_MENU)
                {
                    // The mouse strategy is refreshed by its Update before it handles the input.
                    mouseStrategy.Update();
                    mouseStrategy.OnInputAction(sender, eventArgs);
                }
            }
        }

        /// <summary>
        /// Cleans up the old strategy, then picks a new one from SelectedModelType and sets the
        /// matching game state and grid visibility.
        /// </summary>
        private void ChooseStrategy()
        {
            selectedGridStrategy?.CleanUp();

            // Case order matters: connectable decor is also an IBuildingDefinition, so its case
            // must come before the general building case or DecorStrategy would never be chosen.
            // Decor that is not connectable falls through to BuildingStrategy.
            switch (SelectedModelType)
            {
                case IRoadDefinition road:
                    selectedGridStrategy = new RoadStrategy(this, road, SelectedModelIndex);
                    if (GameOptionsManager.Instance.GridLines == GridLineSettings.AUTO)
                    {
                        World.Instance.ShowGrid(true);
                    }

                    StateManager.Instance().ChangeGameState(GameState.BUILDING);
                    break;
                case IBuildingDefinition { IsDecor: true, IsConnectableDecor: true } decor:
                    selectedGridStrategy = new DecorStrategy(this, decor, SelectedModelIndex);
                    if (GameOptionsManager.Instance.GridLines == GridLineSettings.AUTO)
                    {
                        World.Instance.ShowGrid(true);
                    }

                    StateManager.Instance().ChangeGameState(GameState.BUILDING);
                    break;
                case IBuildingDefinition buildingDefinition:
                    selectedGridStrategy = new BuildingStrategy(this, buildingDefinition, SelectedModelIndex);
                    if (GameOptionsManager.Instance.GridLines == GridLineSettings.AUTO)
                    {
                        World.Instance.ShowGrid(true);
                    }

                    StateManager.Instance().ChangeGameState(GameState.BUILDING);
                    break;
                // Null, or any other definition type, ends up here. The state becomes IN_MENU when
                // a window is open and OVERWORLD otherwise, which decides whether Update and input
                // take the menu branch.
                default:
                    selectedGridStrategy = new MouseStrategy(this);
                    if (GameOptionsManager.Instance.GridLines == GridLineSettings.AUTO)
                    {
                        World.Instance.HideGrid(true);
                    }

                    StateManager.Instance().ChangeGameState(
                        MonoSingleton<WindowManager>.Instance.AnyWindowOpen() ? GameState.IN_MENU : GameState.OVERWORLD);
                    break;
            }
        }

        /// <summary>
        /// Clears the old preview before the selection changes, then lets ChooseStrategy clean up
        /// the old strategy and build the new one.
        /// </summary>
        private void OnSelectedGridItemForPlacement(object sender, Events.GridItemPlacedEvent e)
        {
            selectedGridStrategy?.ClearPreview();
            SelectedModelType = e.Definition;
            SelectedModelIndex = e.ModelIndex;
            ChooseStrategy();
        }

        /// <summary>
        /// Builds MoveBuildingStrategy directly, because ChooseStrategy has no case for moving.
        /// Setting SelectedModelType keeps IsPlacingBuildingOrRoad true and lets
        /// ClearSelectedModelType end the move.
        /// </summary>
        private void OnSelectedGridItemForMovement(object sender, Events.GridItemMovementEvent e)
        {
            selectedGridStrategy?.ClearPreview();
            SelectedModelType = e.Definition;
            SelectedModelIndex = e.ModelIndex;

            selectedGridStrategy = new MoveBuildingStrategy(this, e.GridObject);
            if (GameOptionsManager.Instance.GridLines == GridLineSettings.AUTO)
            {
                World.Instance.ShowGrid(true);
            }

            StateManager.Instance().ChangeGameState(GameState.MOVING_BUILDING);
        }

        /// <summary>
        /// Does nothing when nothing is selected, so no state change or clear event is raised.
        /// Otherwise the state is first set to OVERWORLD. ChooseStrategy then picks MouseStrategy
        /// and may switch to IN_MENU if a window is open, and listeners are told last.
        /// </summary>
        public void ClearSelectedModelType()
        {
            if (SelectedModelType == null)
            {
                return;
            }

            StateManager.Instance().ChangeGameState(GameState.OVERWORLD);
            SelectedModelType = null;
            ChooseStrategy();
            MonoSingleton<EventManager>.Instance.CallClearSelected();
        }

        /// <summary>
        /// True during placement and also during a move, since the movement handler sets
        /// SelectedModelType too.
        /// </summary>
        public bool IsPlacingBuildingOrRoad()
        {
            return SelectedModelType != null;
        }

        /// <summary>
        /// Wraps Unity's Object.Destroy, which removes the object after the current frame's update
        /// rather than immediately.
        /// </summary>
        public void Destroy(GameObject gameObject)
        {
            UnityEngine.Object.Destroy(gameObject);
        }


        /// <summary>
        /// Recreates saved objects in list order. Each definition is loaded synchronously with
        /// WaitForCompletion, blocking until the asset is ready. A throwaway strategy then places
        /// the object under its saved id and is cleaned up at once. The callback gets the running
        /// count after every preset, including other selection types, so a list of 30 reports 1
        /// through 30.
        /// </summary>
        public void Load(IList<GridObjectPreset> gridObjectPresets, Action<int> progressCallback)
        {
            var i = 0;
            foreach (var gridObjectPreset in gridObjectPresets)
            {
                switch (gridObjectPreset.selectionType)
                {
                    case SelectionType.Road:
                        // The asset path is built from the name IdTranslator returns for the saved
                        // type id.
                        var roadGridTypeDefinition =
                            Addressables.LoadAssetAsync<IRoadDefinition>($"Assets/Adressables/Roads/{IdTranslator.Instance.GetNameForId(gridObjectPreset.typeId)}.asset").WaitForCompletion();
                        var road = new RoadStrategy(this, roadGridTypeDefinition, gridObjectPreset.modelIndex);
                        road.Load(gridObjectPreset.gridX, gridObjectPreset.gridZ, gridObjectPreset.id);
                        road.CleanUp();
                        break;
                    case SelectionType.Building:

                        // The preset's decor flag picks the Decor subfolder, so it must match
                        // where the asset lives.
                        var buildingGridTypeDefinition = gridObjectPreset.decor
                            ? Addressables.LoadAssetAsync<IBuildingDefinition>(
                                    $"Assets/Adressables/Buildings/Decor/{IdTranslator.Instance.GetNameForId(gridObjectPreset.typeId)}.asset")
                                .WaitForCompletion()
                            : Addressables.LoadAssetAsync<IBuildingDefinition>(
                                    $"Assets/Adressables/Buildings/{IdTranslator.Instance.GetNameForId(gridObjectPreset.typeId)}.asset")
                                .WaitForCompletion();

                        // When nothing loads from that path, the mod manager's buildings are
                        // searched for a matching BuildingTypeId.
                        if (buildingGridTypeDefinition == null)
                        {
                            //try modded
                            buildingGridTypeDefinition =
                                MonoSingleton<FIModManager>.Instance.ModBuildings.FirstOrDefault(m =>
                                    m.BuildingTypeId == gridObjectPreset.typeId);
                        }

                        // connectableDecor, not decor, chooses the strategy: plain decor is
                        // rebuilt by BuildingStrategy, as in ChooseStrategy.
                        if (gridObjectPreset.connectableDecor)
                        {
                            var decor = new DecorStrategy(this, buildingGridTypeDefinition, gridObjectPreset.modelIndex);

                            decor.Load(gridObjectPreset.gridX, gridObjectPreset.gridZ, gridObjectPreset.id);
                            decor.CleanUp();
                        }
                        else
                        {
                            var building = new BuildingStrategy(this, buildingGridTypeDefinition,
                                gridObjectPreset.modelIndex);

                            // Only this branch restores the saved building state and facing.
                            building.Load(gridObjectPreset.gridX, gridObjectPreset.gridZ, gridObjectPreset.id,
                                gridObjectPreset.buildingSaveData, gridObjectPreset.facing);
                            building.CleanUp();
                        }

                        break;
                }

                i++;
                progressCallback?.Invoke(i);
            }
        }

        /// <summary>
        /// Returns false for null. Otherwise the selection is reset so that the active strategy
        /// becomes MouseStrategy, which performs the deletion.
        /// </summary>
        public bool DeleteGridObject(GridObject gridObject)
        {
            if (gridObject == null)
            {
                return false;
            }

            ClearSelectedModelType();
            ChooseStrategy();

            if (selectedGridStrategy is MouseStrategy mouseStrategy)
            {
                mouseStrategy.Delete(gridObject);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Same reset as DeleteGridObject, but without the null check, and it hands off to
        /// TryDeleteBuilding; true only reports that the call reached the mouse strategy.
        /// </summary>
        public bool TryDeleteGridObject(GridObject gridObject)
        {
            ClearSelectedModelType();
            ChooseStrategy();

            if (selectedGridStrategy is MouseStrategy mouseStrategy)
            {
                mouseStrategy.TryDeleteBuilding(gridObject);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the list of GridObjectPreset handed to the save system.
        /// </summary>
        public object OnSave()
        {
            if (grid == null)
            {
                // Ignore saving before initialization complete.
                return new List<GridObjectPreset>();
            }

            // Both layers are read with the building layer's dimensions, so the road array must be
            // at least as large.
            var gridObjects = grid.GetAllGridObjectBuildings();
            var gridObjectRoads = grid.GetAllGridObjectRoads();

            var width = gridObjects.GetLength(0);
            var height = gridObjects.GetLength(1);
            var presets = new List<GridObjectPreset>();

            // Cells are visited column by column, with the building before the road in each cell,
            // and Load replays presets in that same order.
            for (var x = 0; x < width; x++)
            {
                for (var z = 0; z < height; z++)
                {
                    SaveBuilding(presets, gridObjects[x, z]);
                    SaveRoad(presets, gridObjectRoads[x, z]);
                }
            }

            return presets;
        }

        /// <summary>
        /// Skips empty cells and any id already saved, so an object met in several cells is stored
        /// once. The duplicate check scans the whole list, so its cost grows with the preset count.
        /// </summary>
        private void SaveBuilding(List<GridObjectPreset> presets, GridObject building)
        {
            if (building.GridTypeDefinition == null ||
                presets.FindAll(x => x.id == building.Id).Count != 0)
            {
                return;
            }

            // The cast assumes this layer holds only building definitions; any other type throws
            // InvalidCastException.
            var gameModel = (IBuildingDefinition)building.GridTypeDefinition;
            if (gameModel.IsDecor)
            {
                // Decor stores the DecorBuilding component's type id instead of the definition's,
                // with decor set to true and no building save data.
                var buildingType = building.Instance.GetComponent<DecorBuilding>().DecorativeBuildingTypeId;
                presets.Add(new GridObjectPreset(building.Id, building.StartX, building.StartZ,
                    SelectionType.Building, buildingType, building.ModelIndex, true, gameModel.IsConnectableDecor,
                    facing: building.Facing));
            }
            else
            {
                // Regular buildings keep the definition's type id plus the state returned by
                // BaseBuilding.OnSave, which Load and AssignWorkers read back.
                presets.Add(new GridObjectPreset(building.Id, building.StartX, building.StartZ,
                    SelectionType.Building, gameModel.BuildingTypeId, building.ModelIndex, false, false,
                    building.Instance.GetComponent<BaseBuilding>().OnSave(), building.Facing));
            }
        }

        /// <summary>
        /// Same empty-cell and duplicate-id rules as SaveBuilding; roads carry no facing or
        /// building state.
        /// </summary>
        private void SaveRoad(List<GridObjectPreset> presets, GridObject road)
        {
            if (road.GridTypeDefinition == null ||
                presets.FindAll(x => x.id == road.Id).Count != 0)
            {
                return;
            }

            var gameModel = (IRoadDefinition)road.GridTypeDefinition;
            presets.Add(new GridObjectPreset(road.Id, road.StartX, road.StartZ,
                SelectionType.Road, gameModel.RoadTypeId, road.ModelIndex, false, false));
        }

        /// <summary>
        /// One placed item: its start cell, footprint, Unity instance, definition, model variant,
        /// facing and id.
        /// </summary>
        public class GridObject
        {
            private int _width;
            private int _height;

            public Grid Grid { get; private set; }

            public int StartX { get; private set; }

            public int StartZ { get; private set; }

            /// <summary>
            /// Width and Height swap by facing. When the numeric Facing value is a multiple of 20,
            /// such as 0 or 20, the stored width is returned, otherwise the stored height. A 2x3
            /// object with Facing value 10 therefore reads as 3 wide and 2 high.
            /// </summary>
            public int Width
            {
                get => (int)Facing % 20 == 0
                    ? _width
                    : _height;

                // The setter writes the unrotated field, so sizes given to the constructors are in
                // unrotated orientation.
                private set => _width = value;
            }

            public int Height
            {
                get => (int)Facing % 20 == 0
                    ? _height
                    : _width;

                private set => _height = value;
            }

            public GameObject Instance { get; private set; }

            public IGridTypeDefinition GridTypeDefinition { get; private set; }

            public int ModelIndex { get; private set; }

            public Facing Facing { get; private set; }

            public Guid Id { get; private set; }

            /// <summary>
            /// Leaves every property at its default value.
            /// </summary>
            public GridObject()
            {
            }

            /// <summary>
            /// Base constructor; Facing stays at the enum's default here and is set by the overload
            /// below.
            /// </summary>
            public GridObject(Grid grid, GameObject instance, int startX, int startZ, IGridTypeDefinition gridTypeDefinition,
                int modelIndex, Guid id, int width = 1, int height = 1)
            {
                Grid = grid;
                Instance = instance;
                StartX = startX;
                StartZ = startZ;
                Width = width;
                Height = height;
                GridTypeDefinition = gridTypeDefinition;
                ModelIndex = modelIndex;
                Id = id;
            }

            public GridObject(Grid grid, GameObject instance, int startX, int startZ, IGridTypeDefinition gridTypeDefinition,
                int modelIndex, Facing facing, Guid id, int width = 1, int height = 1) : this(grid, instance, startX,
                startZ, gridTypeDefinition, modelIndex, id, width, height)
            {
                Facing = facing;
            }

            /// <summary>
            /// Generates a fresh Guid, so each object built through this overload or the
            /// instance-less one below gets a new id.
            /// </summary>
            public GridObject(Grid grid, GameObject instance, int startX, int startZ, IGridTypeDefinition gridTypeDefinition,
                int modelIndex, Facing facing = Facing.NONE, int width = 1, int height = 1) : this(grid, instance, startX, startZ,
                gridTypeDefinition, modelIndex, facing, Guid.NewGuid(), width, height)
            {
            }

            /// <summary>
            /// Overload for cells without a spawned instance; the grid factory in Initialize calls
            /// it with only grid and coordinates.
            /// </summary>
            public GridObject(Grid grid, int startX, int startZ, IGridTypeDefinition gridTypeDefinition = null,
                int modelIndex = 0, Facing facing = Facing.NONE, int width = 1, int height = 1) : this(grid, null, startX, startZ, gridTypeDefinition,
                modelIndex, facing, width, height)
            {
            }

            /// <summary>
            /// Formats as start cell plus facing-adjusted size, e.g. 4-7(2x3).
            /// </summary>
            public override string ToString()
            {
                return $"{StartX}-{StartZ}({Width}x{Height})";
            }

            /// <summary>
            /// Moves only the start cell; the Unity instance and the grid contents are left to the
            /// caller.
            /// </summary>
            public void Transform(int x, int z)
            {
                StartX = x;
                StartZ = z;
            }

            public void AssignNewInstance(GameObject instance)
            {
                Instance = instance;
            }

            /// <summary>
            /// Changing facing can swap what Width and Height return.
            /// </summary>
            public void SetFacing(Facing facing)
            {
                Facing = facing;
            }
        }

        /// <summary>
        /// Saved form of one GridObject; selectionType and facing are mutable fields, while the
        /// rest are read-only after construction.
        /// </summary>
        public class GridObjectPreset
        {
            public Guid id { get; }
            public int gridX { get; }
            public int gridZ { get; }
            public SelectionType selectionType;

            public long typeId { get; }
            public int modelIndex { get; }
            public bool decor { get; }
            public bool connectableDecor { get; }
            public BaseBuildingSaveData buildingSaveData { get; }
            public Facing facing;

            public GridObjectPreset(Guid id, int gridX, int gridZ, SelectionType selectionType, long typeId,
                int modelIndex = 0, bool decor = false, bool connectableDecor = false, BaseBuildingSaveData buildingSaveData = null, Facing facing = Facing.NONE)
            {
                this.id = id;
                this.gridX = gridX;
                this.gridZ = gridZ;
                this.selectionType = selectionType;
                this.typeId = typeId;
                this.modelIndex = modelIndex;
                this.decor = decor;
                this.connectableDecor = connectableDecor;
                this.buildingSaveData = buildingSaveData;
                this.facing = facing;
            }
        }

        /// <summary>
        /// Returns null when no building has this id; SingleOrDefault throws
        /// InvalidOperationException if more than one element matches.
        /// </summary>
        public GridObject GetBuildingGridObjectForId(Guid target)
        {
            return grid.GetAllGridObjectsBuildingsEnumerable().SingleOrDefault(x => x.Id == target);
        }

        /// <summary>
        /// Counts building objects whose definition carries the given type id; other definition
        /// types are ignored.
        /// </summary>
        public int GetCountForBuildingType(long buildingTypeId)
        {
            return grid.GetAllGridObjectsBuildingsEnumerable().Count(x =>
                x.GridTypeDefinition is IBuildingDefinition buildingDefinition &&
                buildingDefinition.BuildingTypeId == buildingTypeId);
        }

        /// <summary>
        /// Harbor, Bazaar and Gondola buildings all qualify; the first one found supplies its
        /// Harbor component, or null when none exists.
        /// </summary>
        public Buildings.Harbor GetHarbor()
        {
            return grid.GetAllGridObjectsBuildingsEnumerable().FirstOrDefault(x =>
                x.GridTypeDefinition is IBuildingDefinition buildingDefinition &&
                (buildingDefinition.BuildingTypeId == BuildingType.Harbor ||
                 buildingDefinition.BuildingTypeId == BuildingType.Bazaar ||
                 buildingDefinition.BuildingTypeId == BuildingType.Gondola))?.Instance.GetComponent<Buildings.Harbor>();
        }

        /// <summary>
        /// Returns the first architect atelier's component, or null when none is built.
        /// </summary>
        public ArchitectAtelier GetArchitectAtelier()
        {
            return grid.GetAllGridObjectsBuildingsEnumerable().FirstOrDefault(x =>
                x.GridTypeDefinition is IBuildingDefinition buildingDefinition &&
                buildingDefinition.BuildingTypeId == (EnumBase)BuildingType.ArchitectAtelier)?.Instance.GetComponent<ArchitectAtelier>();
        }

        /// <summary>
        /// Progress reports the loaded count against the total preset count. ChooseStrategy runs
        /// afterwards to set the live strategy and game state once the temporary load strategies
        /// are gone.
        /// </summary>
        public void OnLoad(SaveData saveData)
        {
            Load(saveData.gridObjects,
                loaded => MonoSingleton<LoadingScreenManager>.Instance.UpdateGridProgress(loaded,
                    saveData.gridObjects.Count));

            ChooseStrategy();
        }

        /// <summary>
        /// Must run after OnLoad, because it looks up placed objects by saved id. Only non-decor
        /// building presets are read here; a missing building is logged and skipped.
        /// </summary>
        internal void AssignWorkers(SaveData saveData)
        {
            saveData.gridObjects.Where(x => x.selectionType == SelectionType.Building && !x.decor).ToList()
                .ForEach(
                    x =>
                    {
                        var instance = GetBuildingGridObjectForId(x.id)?.Instance;
                        if (instance == null)
                        {
                            Debug.LogWarning(
                                $"No building available for id {x.id}, skipping assignment of workers");
                            return;
                        }

                        instance.GetComponent<BaseBuilding>().LoadWorkers(x.buildingSaveData.WorkersAssigned);
                    });
        }
    }
}
