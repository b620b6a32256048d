/*
 * Lets the player place one kind of building on the grid: it shows a tinted ghost model that
 * follows the cursor and places a real instance when the player confirms. The grid builder calls
 * Update every frame, which redraws the preview, and OnInputAction, which sends rotate, place and
 * cancel input to the handlers. Placing checks every covered cell for free space and flat terrain,
 * writes one shared GridObject into all of them, and dresses the spawned model with a floor,
 * corner pieces, a placement effect and a minimap marker. Load reuses the same placement path to
 * rebuild saved buildings with a fixed id and facing. The facing field is shared by preview,
 * placement and Load, and each of them reads it as it stands when called.
 */
using System;
using System.Linq;
using RensaTro.Audio;
using RensaTro.Buildings;
using RensaTro.Enums;
using JetBrains.Annotations;
using ModCore;
using UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Utils;
using Object = UnityEngine.Object;

namespace RensaTro.GridMap.Scripts.GridStrategies
{
    public class BuildingStrategy : GridStrategyBase
    {
        /// <summary>
        /// Both tint materials replace every material slot of the preview; which one is used
        /// depends on the latest validity check.
        /// </summary>
        private readonly Material _validPlacementMaterial;
        private readonly Material _invalidPlacementMaterial;
        private readonly IBuildingDefinition _buildingDefinition;
        /// <summary>
        /// Passed to GetGameModel on every instantiation, so the preview and the placed building
        /// use the same model variant.
        /// </summary>
        private readonly int _modelIndex;

        /// <summary>
        /// The ghost instance that follows the cursor; it is created lazily in DrawBuildingPreview
        /// and destroyed on cancel, on a non-repeat placement and in ClearPreview.
        /// </summary>
        private GameObject preview;
        /// <summary>
        /// The grid cell the preview was last drawn at; DrawBuildingPreview compares it with the
        /// current cell to decide whether to skip the redraw.
        /// </summary>
        private Vector3 lastPosition;
        private AudioClip placementAudioClip;
        /// <summary>
        /// Current orientation used for the preview, the placement position, the rotation of the
        /// spawned model and the GridObject; ClearPreview resets it to Down.
        /// </summary>
        private Facing facing;

        /// <summary>
        /// Set by HandleRotation; while it is true, DrawBuildingPreview redraws even when the
        /// cursor cell has not changed and also tweens the rotation.
        /// </summary>
        private bool _rotated;

        /// <summary>
        /// Loads the tint materials and the placement sound synchronously, since WaitForCompletion
        /// blocks until each asset is ready. It then flags the cursor as placing a building and
        /// resets the facing through ClearPreview.
        /// </summary>
        public BuildingStrategy(GridBuilder gridBuilder, IBuildingDefinition buildingDefinition, int modelIndex = 0) :
            base(gridBuilder)
        {
            _buildingDefinition = buildingDefinition;
            _modelIndex = modelIndex;
            _validPlacementMaterial =
                Addressables.LoadAssetAsync<Material>("Materials/ValidPlacement").WaitForCompletion();

            _invalidPlacementMaterial =
                Addressables.LoadAssetAsync<Material>("Materials/InvalidPlacement").WaitForCompletion();

            placementAudioClip = Addressables.LoadAssetAsync<AudioClip>("Audio/SFX/Workstations/place_building")
                .WaitForCompletion();

            MonoSingleton<CursorManager>.Instance.PlacingBuilding = true;

            ClearPreview();
        }

        /// <summary>
        /// The three checks are independent, so one input event can both rotate and place, or place
        /// and cancel. Holding Repeat while clicking keeps the strategy active for another
        /// placement. A secondary click cancels only when Alternative is not held, while Menu
        /// always cancels.
        /// </summary>
        public override void OnInputAction(object sender, Events.InputActionEventArgs eventArgs)
        {
            if (eventArgs.MatchesButtonDown(InputAction.Rotate))
            {
                HandleRotation();
            }

            if (eventArgs.MatchesButtonDown(InputAction.InteractPrimary))
            {
                HandlePlaceBuilding(eventArgs.MatchesButton(InputAction.Repeat));
            }

            if ((eventArgs.MatchesButtonDown(InputAction.InteractSecondary) &&
                 !eventArgs.MatchesButton(InputAction.Alternative)) ||
                eventArgs.MatchesButtonDown(InputAction.Menu))
            {
                HandleCancel();
            }
        }

        public override void Update()
        {
            DrawBuildingPreview();
        }

        /// <summary>
        /// No new preview is made here. Unity's overloaded equality makes a destroyed preview
        /// compare equal to null, so DrawBuildingPreview instantiates a fresh one on a later frame.
        /// </summary>
        public override void ClearPreview()
        {
            if (preview != null)
            {
                Destroy(preview);
            }

            facing = Facing.Down;
        }

        /// <summary>
        /// With no definition it returns without touching the cursor flag, the selected model type
        /// or the preview.
        /// </summary>
        private void HandleCancel()
        {
            if (_buildingDefinition == null)
            {
                return;
            }

            MonoSingleton<CursorManager>.Instance.PlacingBuilding = false;
            gridBuilder.ClearSelectedModelType();
            ClearPreview();
        }


        /// <summary>
        /// The new facing shows up on the next Update, when DrawBuildingPreview tweens the preview
        /// to it.
        /// </summary>
        private void HandleRotation()
        {
            facing = facing.Rotate();
            _rotated = true;
        }

        /// <summary>
        /// Runs every frame. It returns early only while _rotated is false and the cursor cell
        /// equals lastPosition; otherwise it recomputes position, validity, tint and tweens.
        /// </summary>
        private void DrawBuildingPreview()
        {
            Vector3Int gridPosition = GetGridPosition();
            // widthCells and heightCells are the absolute x and z distances between the cursor
            // cell and the cell AddXZ returns for the definition's Width and Height.
            Vector3Int xzPosition = gridPosition.AddXZ(_buildingDefinition.Width, _buildingDefinition.Height);
            int widthCells = Math.Abs(gridPosition.x - xzPosition.x);
            int heightCells = Math.Abs(gridPosition.z - xzPosition.z);

            if (!_rotated && lastPosition == gridPosition)
            {
                return;
            }

            (float placementPositionX, float placementPositionZ) =
                facing.CalculateBuildingPosition(heightCells, widthCells, gridPosition.x, gridPosition.z);

            // The preview floats 0.51 above the cell, and cells below sea level are lifted to the
            // sea surface. For example, with seaHeight 5 and a cell at y 3, the preview sits at
            // 5.51; a cell at y 7 gives 7.51.
            Vector3 placementPosition =
                new Vector3(placementPositionX,
                    gridPosition.y < WorldDataHelper.seaHeight
                        ? WorldDataHelper.seaHeight + 0.51f
                        : gridPosition.y + 0.51f,
                    placementPositionZ);

            if (preview == null)
            {
                // AddComponents also runs on the preview, so the ghost carries the same floor,
                // corners, effect and minimap marker as a placed building.
                preview = Instantiate(_buildingDefinition.GetGameModel(_modelIndex), placementPosition,
                    Quaternion.identity);

                AddComponents(preview);

                BaseBuilding previewBaseBuilding = preview.GetComponent<BaseBuilding>();

                if (previewBaseBuilding)
                {
                    // The selection marker stays on while previewing and night lights are switched
                    // off; HandlePlaceBuilding clears the marker on the real building.
                    previewBaseBuilding.SetSelectionMarker(true);
                    previewBaseBuilding.NightLights.ForEach(x => { x.SetActive(false); });
                }
            }

            // When the facing's integer value is a multiple of 20, Width spans x and Height spans
            // z; otherwise they are swapped. The cursor cell doubles as the world position, so a
            // cell below sea level always shows as invalid even though the ghost is drawn at sea
            // level.
            bool placementIsValid = IsBuildingPlacementValid(gridPosition, gridPosition.x, gridPosition.z,
                (int) facing % 20 == 0 ? _buildingDefinition.Width : _buildingDefinition.Height,
                (int) facing % 20 == 0 ? _buildingDefinition.Height : _buildingDefinition.Width,
                _buildingDefinition);

            foreach (MeshRenderer meshRenderer in preview.GetComponentsInChildren<MeshRenderer>())
            {
                // The length of sharedMaterials sets how many slots get filled, so every submesh
                // of the renderer is tinted, not just the first.
                int materialCount = meshRenderer.sharedMaterials.Length;

                meshRenderer.materials = Enumerable
                    .Repeat(placementIsValid ? _validPlacementMaterial : _invalidPlacementMaterial, materialCount)
                    .ToArray();
            }

            // Rotation is tweened only after a rotate request; every other redraw just glides to
            // the new spot. Both tweens ignore time scale, so the preview moves even while the
            // game is paused.
            if (preview && _rotated)
            {
                LeanTween.rotate(preview, facing.ToBuildingRotationVector3(), gridBuilder.TweenTime)
                    .setIgnoreTimeScale(true);
                LeanTween.move(preview, placementPosition, gridBuilder.TweenTime).setIgnoreTimeScale(true);
            }
            else
            {
                LeanTween.move(preview, placementPosition, gridBuilder.TweenTime).setIgnoreTimeScale(true);
            }

            // Recorded after drawing so the next frame can skip work if the cursor stays in this
            // cell.
            lastPosition = gridPosition;
        }

        /// <summary>
        /// Order matters here. UI clicks and too little gold stop before any grid change, and gold
        /// is deducted only after ActuallyPlaceBuilding succeeds, so a rejected position costs
        /// nothing. With repeat the preview and selection are kept for the next placement.
        /// </summary>
        private void HandlePlaceBuilding(bool repeat)
        {
            if (ControlsManager.IsMouseOverUI())
            {
                return;
            }

            if (!GoldHelper.HasEnoughGold(_buildingDefinition.GoldCost))
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER,
                    LocalisationSystem.GetLocalisedValue("toast_error_notenoughgoldforbuilding"), 10f);
                return;
            }


            Vector3Int gridPosition = GetGridPosition();

            // Guid.Empty makes ActuallyPlaceBuilding use the GridObject constructor overload
            // without an id.
            Tuple<GameObject, BaseBuilding> placed = ActuallyPlaceBuilding(gridPosition.x, gridPosition.z, Guid.Empty);

            if (placed == null)
            {
                return;
            }

            (GameObject gameObject, BaseBuilding building) = placed;

            building.ClearSelectionMarker();

            HandlePlaceBuildingEffects(gameObject, building);

            GoldHelper.RemoveGold(_buildingDefinition.GoldCost);

            if (repeat)
            {
                return;
            }

            gridBuilder.ClearSelectedModelType();

            if (preview != null)
            {
                Destroy(preview);
            }

            // Opening the building's window is optional and only happens on a non-repeat
            // placement.
            if (MonoSingleton<GameOptionsManager>.Instance.AutoOpenWindow)
            {
                building.OnBuildingClicked();
            }

            MonoSingleton<CursorManager>.Instance.PlacingBuilding = false;
        }

        /// <summary>
        /// Plays a short drop-in: the model jumps 2 units up and tweens back to its resting y over
        /// 0.15 s, then snaps to the exact stored local position. At the same time it scales to 90%
        /// and back over two 0.15 s tweens, so a scale of 1 goes 1 → 0.9 → 1. Both tweens ignore
        /// time scale.
        /// </summary>
        private void HandlePlaceBuildingEffects(GameObject gameObject, BaseBuilding building)
        {
            Vector3 actualPosition = gameObject.transform.localPosition;
            Vector3 actualScale = gameObject.transform.localScale;

            Vector3 relocatedPosition = actualPosition.AddY(2f);
            Vector3 scaledUpSize = actualScale * 0.9f;

            LeanTween.scale(gameObject, scaledUpSize, 0.15f).setOnComplete(delegate()
            {
                LeanTween.scale(gameObject, actualScale, 0.15f).setIgnoreTimeScale(true);
            }).setIgnoreTimeScale(true);

            gameObject.transform.localPosition = relocatedPosition;
            LeanTween.moveY(gameObject, actualPosition.y, 0.15f).setOnComplete(delegate()
            {
                gameObject.transform.localPosition = actualPosition;
            }).setIgnoreTimeScale(true);

            MonoSingleton<SoundManager>.Instance.PlayEffect(placementAudioClip);

            // The particle effect is gated by the player's particle option and by the building
            // having an effect assigned.
            if (MonoSingleton<GameOptionsManager>.Instance.EnableParticles && building.placementEffect !=
                null)
            {
                building.placementEffect.Play();
            }
        }

        /// <summary>
        /// Builds the placement scaffolding under the model and makes sure it has a BaseBuilding.
        /// Because it runs for both preview and real instances, changes here affect both. Each
        /// Addressables instantiation blocks until complete.
        /// </summary>
        private void AddComponents(GameObject go)
        {
            if (_buildingDefinition.IsDecor && go.GetComponent<DecorBuilding>() == null)
            {
                go.AddComponent<DecorBuilding>();
            }

            GameObject floorParent = new GameObject("FloorParent");

            floorParent.transform.SetParent(go.transform);
            // FloorParent sits at the footprint centre in model space, 2.5 units per cell. For
            // example, Width 2 and Height 3 give (5, 1.5, 7.5).
            floorParent.transform.localPosition =
                new Vector3(2.5f * _buildingDefinition.Width, 1.5f, 2.5f * _buildingDefinition.Height);
            floorParent.transform.localEulerAngles = new Vector3(0f, 0f, 0f);


            GameObject floor = Addressables
                .InstantiateAsync("Assets/Adressables/Prefabs/EnvBase/Floor.prefab", floorParent.transform, false,
                    true).WaitForCompletion();

            floor.transform.localPosition = new Vector3(0f, 0f, 0f);

            GameObject placementEffect = Addressables
                .InstantiateAsync("Assets/Adressables/Prefabs/BuildingPlacement.prefab", floorParent.transform, false,
                    true).WaitForCompletion();

            placementEffect.transform.localPosition = new Vector3(0f, 0f, 0f);

            // The floor collider is sized in cells, Width by Height, with depth 1, inside the
            // floor parent's local space.
            floor.GetComponent<BoxCollider>().size = new Vector3(_buildingDefinition.Width,
                _buildingDefinition.Height, 1f);

            // Add walls
            GameObject wall1 = Addressables.InstantiateAsync("Assets/Adressables/Prefabs/EnvBase/EnvBaseCorner.prefab",
                    Vector3.zero, Quaternion.Euler(180, 0f, 0f),
                    floorParent.transform, true).WaitForCompletion();

            // The four corner pieces sit at ±(Width/2 − 1) on x and ±(Height/2 − 1) on z around
            // the floor parent. For example, Width 4 gives x = −1 and x = 1. Each one's local
            // rotation is set after spawning and replaces the rotation passed to InstantiateAsync.
            wall1.transform.localPosition =
                new Vector3(_buildingDefinition.Width / -2f + 1f, -0.25f,
                    _buildingDefinition.Height / 2f - 1f);
            wall1.transform.localRotation = Quaternion.Euler(-180, 0f, 0f);


            GameObject wall2 = Addressables.InstantiateAsync("Assets/Adressables/Prefabs/EnvBase/EnvBaseCorner.prefab",
                    Vector3.zero, Quaternion.Euler(180, 0f, 0f),
                    floorParent.transform, true).WaitForCompletion();

            wall2.transform.localPosition =
                new Vector3(_buildingDefinition.Width / 2f - 1f, -0.25f,
                    _buildingDefinition.Height / 2f - 1f);
            wall2.transform.localRotation = Quaternion.Euler(-180, 0f, 180);


            GameObject wall3 = Addressables.InstantiateAsync("Assets/Adressables/Prefabs/EnvBase/EnvBaseCorner.prefab",
                    Vector3.zero, Quaternion.Euler(180, 0f, 0f),
                    floorParent.transform, true).WaitForCompletion();

            wall3.transform.localPosition =
                new Vector3(_buildingDefinition.Width / -2f + 1f, -0.25f,
                    _buildingDefinition.Height / -2f + 1f);
            wall3.transform.localRotation = Quaternion.Euler(0f, 0f, 0);


            GameObject wall4 = Addressables.InstantiateAsync("Assets/Adressables/Prefabs/EnvBase/EnvBaseCorner.prefab",
                    Vector3.zero, Quaternion.Euler(180, 0f, 0f),
                    floorParent.transform, true).WaitForCompletion();

            wall4.transform.localPosition =
                new Vector3(_buildingDefinition.Width / 2f - 1f, -0.25f,
                    _buildingDefinition.Height / -2f + 1f);
            wall4.transform.localRotation = Quaternion.Euler(0, 0f, 180);


            // Models without their own BaseBuilding get a ModBaseBuilding initialised from this
            // definition, so later GetComponent<BaseBuilding> calls always find one.
            BaseBuilding buildingComponent = go.GetComponent<BaseBuilding>();

            if (buildingComponent == null)
            {
                buildingComponent = go.AddComponentWithInit<ModBaseBuilding>(m => { m.Init(_buildingDefinition, false); });
            }

            buildingComponent.Floor = floor;
            buildingComponent.Floor.GetComponent<ShowOnHover>().building = buildingComponent;

            // The spawned effect is moved from the floor parent onto the building and dropped 10
            // units. The unused copy stays under FloorParent when the model already has an effect.
            if (buildingComponent.placementEffect == null || buildingComponent.placementEffect == null)
            {
                placementEffect.transform.SetParent(buildingComponent.transform);
                placementEffect.transform.localPosition += new Vector3(0, -10, 0);

                buildingComponent.placementEffect = placementEffect.GetComponent<ParticleSystem>();
            }

            // Animation speed syncing is added only when the definition asks for it and a child
            // Animator tagged BuildingAnimator exists.
            if (_buildingDefinition.Animator)
            {
                Animator animator = go.FindComponentInChildWithTag<Animator>("BuildingAnimator");

                if (animator != null)
                {
                    AnimationSpeedByTick animationSpeedByTick = go.AddComponent<AnimationSpeedByTick>();

                    animationSpeedByTick.animator = animator;
                }
            }

            AddMinimapMarker(go);
        }

        /// <summary>
        /// Centres a decor or building marker prefab on the footprint and stretches it to cover it.
        /// Width 2 and Height 3 give position (5, 0, 7.5) and scale (10, 1, 15).
        /// </summary>
        private void AddMinimapMarker(GameObject go)
        {
            GameObject mapMarker;

            if (!_buildingDefinition.IsDecor)
            {
                mapMarker = Addressables.InstantiateAsync("Assets/Adressables/Prefabs/EnvBase/MapMarkerBuilding.prefab",
                    go.transform, false, true).WaitForCompletion();
            }
            else
            {
                mapMarker = Addressables.InstantiateAsync("Assets/Adressables/Prefabs/EnvBase/MapMarkerDecor.prefab",
                    go.transform, false, true).WaitForCompletion();
            }

            float x = 2.5f * _buildingDefinition.Width;
            int y = 0;
            float z = 2.5f * _buildingDefinition.Height;

            float scaleX = x * 2;
            int scaleY = 1;
            float scaleZ = z * 2;

            mapMarker.transform.localPosition = new Vector3(x, y, z);
            mapMarker.transform.localScale = new Vector3(scaleX, scaleY, scaleZ);

            mapMarker.GetComponent<MapMarker>().Initialize(_buildingDefinition, _buildingDefinition.MiniMapColor);
        }

        /// <summary>
        /// Adapts a GridObject to the cell-based overload using its start cell, size and type
        /// definition.
        /// </summary>
        private bool IsBuildingPlacementValid(Vector3 worldPosition, GridBuilder.GridObject gridObject)
        {
            return IsBuildingPlacementValid(worldPosition, gridObject.StartX, gridObject.StartZ, gridObject.Width,
                gridObject.Height, gridObject.GridTypeDefinition);
        }

        /// <summary>
        /// Rejects a world position below sea level, then walks every cell in [gridX, gridX +
        /// objectWidth) × [gridZ, gridZ + objectHeight). Each cell must accept the object type and
        /// match the terrain height of the start cell. With zero width or height the loops do
        /// nothing, and only the sea check decides.
        /// </summary>
        private bool IsBuildingPlacementValid(Vector3 worldPosition, int gridX, int gridZ, int objectWidth,
            int objectHeight,
            IGridTypeDefinition gridObjectType)
        {
            // Check if the building is below water
            if (worldPosition.y < WorldDataHelper.seaHeight)
            {
                return false;
            }

            int startingHeight = WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, gridX, gridZ);

            for (int x = gridX; x < gridX + objectWidth; x++)
            {
                for (int z = gridZ; z < gridZ + objectHeight; z++)
                {
                    // Check if we can place something at the given position
                    if (!gridBuilder.grid.CanPlaceGridObject(x, z, gridObjectType))
                    {
                        return false;
                    }

                    int heightForCell = WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, x, z);

                    // A building or road needs a flat surface to be build on. If this y coordinate is different from the cell at the starting position, it's not flat
                    if (heightForCell != startingHeight)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds a saved building. A non-null saveData's facing wins over newFacing, and that
        /// facing stays on the strategy afterwards. On failure it logs and returns without calling
        /// OnLoad.
        /// </summary>
        public void Load(int gridX, int gridZ, Guid id, [CanBeNull] BaseBuildingSaveData saveData,
            Facing newFacing = Facing.Down)
        {
            this.facing = saveData?.Facing ?? newFacing;

            Tuple<GameObject, BaseBuilding> placed = ActuallyPlaceBuilding(gridX, gridZ, id);

            if (placed == null)
            {
                Debug.LogWarning($"Something went wrong with placing building {saveData?.Name} ({id}), no definition available...");
                return;
            }

            (GameObject newObject, BaseBuilding building) = placed;

            building.OnLoad(saveData);
        }

        /// <summary>
        /// Shared by interactive placement and Load. It returns null when there is no definition or
        /// the footprint is invalid, and in both cases leaves the grid untouched.
        /// </summary>
        [CanBeNull]
        private Tuple<GameObject, BaseBuilding> ActuallyPlaceBuilding(int gridX, int gridZ, Guid id)
        {
            if (_buildingDefinition == null)
            {
                return null;
            }

            int startingHeight =
                WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, gridX, gridZ);

            (float placementPositionX, float placementPositionZ) = facing.CalculateBuildingPosition(
                _buildingDefinition.Height,
                _buildingDefinition.Width, gridX, gridZ);

            // The facing-adjusted position is cut to whole units, and its y is the terrain height
            // of the start cell, which is what the sea-level check in IsBuildingPlacementValid
            // reads.
            Vector3 placementPosition = new Vector3((int) placementPositionX, startingHeight, (int) placementPositionZ);

            GridBuilder.GridObject newGridObject;

            // A known id comes from saved data and is passed through so the restored object keeps
            // its identity.
            if (id != Guid.Empty)
            {
                newGridObject = new GridBuilder.GridObject(gridBuilder.grid,
                    _buildingDefinition.GetGameModel(_modelIndex), gridX, gridZ,
                    _buildingDefinition, _modelIndex, facing, id, _buildingDefinition.Width,
                    _buildingDefinition.Height);
            }
            else
            {
                newGridObject = new GridBuilder.GridObject(gridBuilder.grid,
                    _buildingDefinition.GetGameModel(_modelIndex), gridX, gridZ,
                    _buildingDefinition, _modelIndex, facing, _buildingDefinition.Width,
                    _buildingDefinition.Height);
            }

            if (!IsBuildingPlacementValid(placementPosition, newGridObject))
            {
                Debug.LogWarning(
                    $"Unable to place building {_buildingDefinition.Name} on position {placementPosition}|({newGridObject.StartX},{newGridObject.StartZ}) because position is invalid");

                return null;
            }

            // The same GridObject instance is written into every covered cell, so any cell of the
            // footprint resolves to this building. This happens before the model is instantiated.
            for (int x = newGridObject.StartX; x < newGridObject.StartX + newGridObject.Width; x++)
            {
                for (int z = newGridObject.StartZ; z < newGridObject.StartZ + newGridObject.Height; z++)
                {
                    gridBuilder.grid.SetGridObject(x, z, newGridObject);
                }
            }

            if (placementPosition.y < WorldDataHelper.seaHeight)
            {
                placementPosition.Set(placementPosition.x, WorldDataHelper.seaHeight, placementPosition.z);
            }

            // Spawned 0.51 above the terrain, matching the preview's offset, with the rotation
            // taken from the current facing.
            GameObject go = Instantiate(_buildingDefinition.GetGameModel(_modelIndex),
                placementPosition.AddY(0.51f),
                Quaternion.Euler(facing.ToBuildingRotationVector3()));

            AddComponents(go);

            // AddComponents has already run, so the BaseBuilding fetched next exists even for
            // models that lacked one.
            newGridObject.AssignNewInstance(go);
            BaseBuilding baseBuilding = go.GetComponent<BaseBuilding>();
            baseBuilding.RegisterBuilding(newGridObject.Id, facing, gridX, gridZ);

            if (baseBuilding is DecorBuilding decorBuilding)
            {
                decorBuilding.DecorativeBuildingTypeId = _buildingDefinition.BuildingTypeId;
            }

            go.name = _buildingDefinition.GetLocalizedName();
            baseBuilding.Name = _buildingDefinition.GetLocalizedName();
            baseBuilding.workersRequired = _buildingDefinition.WorkersRequired;

            // Neighbouring roads are re-rotated only after the building occupies its cells, so
            // they can take the new footprint into account.
            HandleRoadsNextToBuilding(newGridObject);

            // Listeners and milestone checks run after the building is fully registered, named and
            // configured.
            MonoSingleton<EventManager>.Instance.CallBuildingPlacedEvent(newGridObject, baseBuilding);
            MonoSingleton<MilestoneManager>.Instance.ProcessBuildingMilestones();

            return Tuple.Create(go, baseBuilding);
        }

        /// <summary>
        /// Uses a temporary RoadStrategy with no definition to re-run rotation on each cached
        /// neighbour position that holds a road with a type definition. It calls CleanUp once all
        /// neighbours are done.
        /// </summary>
        private void HandleRoadsNextToBuilding(GridBuilder.GridObject gridObject)
        {
            RoadStrategy roadStrategy = new RoadStrategy(gridBuilder, null);

            MonoSingleton<GridCache>.Instance.GetCachedNeighbors(gridObject).ForEach(delegate(Vector3 neighbourPosition)
            {
                GridBuilder.GridObject roadAtPosition = gridBuilder.grid.GetGridObjectRoad(neighbourPosition);

                if (roadAtPosition?.GridTypeDefinition != null)
                {
                    roadStrategy.ApplyRoadRotations(roadAtPosition.StartX, roadAtPosition.StartZ);
                }
            });

            roadStrategy.CleanUp();
        }
    }
}
