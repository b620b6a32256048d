/*
 * Lets the player place decor pieces on the building grid, either along an L-shaped line from a
 * start cell to an end cell or along a free path that follows the cursor. Input events drive it in
 * three steps: a primary-button press starts a fresh preview, later events while the button is
 * held extend it, and release confirms it. On confirm it checks gold, creates one grid object per
 * cell, re-orients nearby connectable decor from their neighbour masks, then charges the cost and
 * resets. Update redraws the in-progress preview every frame with small quad meshes built in code.
 * All preview state lives in fields and ClearPreview resets it. Load rebuilds one saved decor
 * piece at a given cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RensaTro.Audio;
using RensaTro.Buildings;
using Events;
using RensaTro.Enums;
using RensaTro.GridMap;
using ModCore;
using UnityEngine;
using Rotations;
using UnityEngine.AddressableAssets;
using RensaTro.UI.Tooltip;
using Orientations;
using Pathfinding.CooperativePathfinding;
using UI;
using UI.RadialMenu;
using Utils;

namespace RensaTro.GridMap.Scripts.GridStrategies
{
    /// <summary>
    /// A placement strategy for one decor definition and model index, chosen when the strategy is
    /// created.
    /// </summary>
    public class DecorStrategy : GridStrategyBase
    {
        /// <summary>
        /// Supplies the prefab, cost inputs, footprint size, minimap colour and road rules for
        /// every piece this strategy places.
        /// </summary>
        private readonly IBuildingDefinition _decorDefinition;
        private readonly int _modelIndex;
        /// <summary>
        /// Turns a four-character neighbour mask into an orientation and a Y angle for RotateDecor.
        /// </summary>
        private readonly DecorRotationService _decorRotationService = new DecorRotationService();

        private readonly AudioClip _placementAudioClip;

        /// <summary>
        /// Preview materials; each preview cell is drawn with one of these depending on
        /// IsValidDecorPosition.
        /// </summary>
        private readonly Material _validPlacementMaterial;
        private readonly Material _invalidPlacementMaterial;

        // Line draw
        private bool? _directionHorizontal;
        /// <summary>
        /// Set only in line mode, on the press that starts a drag; HandleCancelAndRadialMenu also
        /// reads it to tell whether a line is in progress.
        /// </summary>
        private Vector3Int? _startPosition;
        private Vector3Int? _endPosition;
        /// <summary>
        /// Gold cost of the current preview. Line mode sets it in HandlePlacingLineDecor and free
        /// mode in HandlePlacingDecor; ClearPreview sets it back to zero.
        /// </summary>
        private int _cost;

        // Free draw
        private readonly HashSet<Vector3Int> _freeDrawPositions = new HashSet<Vector3Int>();
        /// <summary>
        /// True from a Repeat-modified press until ClearPreview; while true, line mode cannot
        /// start.
        /// </summary>
        private bool _placingFreeDecor;
        /// <summary>
        /// Cell the cursor was on at the last free-draw event, used to skip repeats and to detect
        /// backtracking.
        /// </summary>
        private Vector3Int? _lastPosition;

        // Line draw
        private bool _placingLineDecor;

        /// <summary>
        /// Cell where the horizontal and vertical legs of the line meet; it is derived from start,
        /// end and _directionHorizontal.
        /// </summary>
        private Vector3Int? _cornerPosition;
        /// <summary>
        /// Cells between the start or end and the corner on the horizontal leg, excluding the end
        /// caps and the corner.
        /// </summary>
        private List<Vector3Int> _horizontalPositions = new List<Vector3Int>();

        private List<Vector3Int> _verticalPositions = new List<Vector3Int>();

        // Mesh
        private Mesh _standaloneMesh;

        /// <summary>
        /// Unit-cell meshes for the line preview: straight pieces between cells, the bend, and the
        /// two end caps.
        /// </summary>
        private Mesh _straightMesh;
        private Mesh _cornerMesh;
        private Mesh _endMesh;

        /// <summary>
        /// modelIndex selects which of the definition's models is instantiated.
        /// </summary>
        public DecorStrategy(GridBuilder gridBuilder, IBuildingDefinition decorDefinition, int modelIndex = 0) : base(gridBuilder)
        {
            // WaitForCompletion blocks until each asset is loaded, so the fields are ready before
            // the first Update.
            _validPlacementMaterial = Addressables.LoadAssetAsync<Material>("Materials/ValidPlacement").WaitForCompletion();
            _invalidPlacementMaterial = Addressables.LoadAssetAsync<Material>("Materials/InvalidPlacement").WaitForCompletion();
            _placementAudioClip = Addressables.LoadAssetAsync<AudioClip>("Audio/SFX/Workstations/place_building").WaitForCompletion();

            _decorDefinition = decorDefinition;
            _modelIndex = modelIndex;

            // CleanUp sets this flag back to false when the strategy is dropped.
            CursorManager.Instance.PlacingBuilding = true;
            ConnectableStrategyUtils.ResetValidPositionsCache();
            
            // The preview meshes must exist before the first Update draws anything.
            InitMeshes();
        }

        /// <summary>
        /// Secondary-button press (without Alternative) and Menu press both cancel; primary held
        /// extends the placement; primary release confirms it.
        /// </summary>
        public override void OnInputAction(object sender, InputActionEventArgs eventArgs)
        {
            if (eventArgs.MatchesButtonDown(InputAction.InteractSecondary) && !eventArgs.MatchesButton(InputAction.Alternative))
            {
                HandleCancelAndRadialMenu();
            }
            else if (eventArgs.MatchesButtonDown(InputAction.Menu))
            {
                HandleCancelAndRadialMenu();
            }

            // Runs on the press and on every later event while the button is held; DecorInputs
            // tells the press apart from the continuation.
            if (eventArgs.MatchesButton(InputAction.InteractPrimary))
            {
                HandlePlacingDecor(DecorInputs.ParseInputArgs(eventArgs));
            }

            if (eventArgs.MatchesButtonUp(InputAction.InteractPrimary))
            {
                HandleConfirmDecor();
            }
        }

        /// <summary>
        /// Graphics.DrawMesh and instanced draws render for a single frame only, so the preview
        /// must be drawn again every frame.
        /// </summary>
        public override void Update()
        {
            // At most one of the two flags is true, because HandlePlacingDecor never starts one
            // mode while the other is active.
            if (_placingLineDecor) DrawLineDecorPreview();
            if (_placingFreeDecor) DrawFreeDecorPreview();
        }

        /// <summary>
        /// Called when a new drag starts, on cancel, on every failed confirm and after a successful
        /// placement. It resets both modes and hides the cost tooltip.
        /// </summary>
        public override void ClearPreview()
        {
            _cost = 0;

            _placingLineDecor = false;
            _placingFreeDecor = false;

            _directionHorizontal = null;
            _startPosition = null;
            _endPosition = null;
            _cornerPosition = null;
            _horizontalPositions.Clear();
            _verticalPositions.Clear();

            _lastPosition = null;
            _freeDrawPositions.Clear();

            TooltipManager.HideAll();
        }

        public override void CleanUp()
        {
            CursorManager.Instance.PlacingBuilding = false;
        }

        /// <summary>
        /// First cancel with a line in progress only drops that line; otherwise, or when the
        /// radial-menu handling asks for it, the selected model type is cleared as well.
        /// </summary>
        private void HandleCancelAndRadialMenu()
        {
            // Clicks over UI or with the radial menu open are left to those elements.
            if (ControlsManager.IsMouseOverUI() || RadialMenu.IsOpen()) return;

            var resetPreview = false;
            if (_startPosition.HasValue)
            {
                ClearPreview();
                resetPreview = true;
            }

            // Its result decides whether the selected model is cleared even after a line preview
            // was dropped.
            var resetModel = HandleRadialMenuInteract();

            // A dropped line preview without a model reset keeps the decor selected so the player
            // can draw again.
            if (resetPreview && !resetModel) return;
            gridBuilder.ClearSelectedModelType();
        }

        /// <summary>
        /// Once a mode is active every event goes to it; a new mode starts only on a press that
        /// asks for it while the other mode is idle.
        /// </summary>
        private void HandlePlacingDecor(DecorInputs decorInputs)
        {
            if (ControlsManager.IsMouseOverUI()) return;

            if (_placingLineDecor || (decorInputs.LineDecor && !_placingFreeDecor))
            {
                HandlePlacingLineDecor(decorInputs.LineDecor);
            }

            if (_placingFreeDecor || (decorInputs.FreeDecor && !_placingLineDecor))
            {
                HandlePlacingFreeDecor(decorInputs.FreeDecor);
                // Free draw's path can grow or shrink on any event, so the cost is recomputed from
                // the whole set each time.
                _cost = ConnectableStrategyUtils.CalculateDecorCost(_freeDrawPositions.ToList(), _decorDefinition);
            }

            // The tooltip is shown only while there is a non-zero cost. Free draw recomputes
            // _cost from its current path on every event.
            if (_cost != 0) TooltipManager.ShowTooltipText($"<sprite=0>{_cost}", "");
        }

        /// <summary>
        /// The gold check runs before either mode validates its cells, so a short purse rejects the
        /// placement even when every cell is valid.
        /// </summary>
        private void HandleConfirmDecor()
        {
            if (!GoldHelper.HasEnoughGold(_cost))
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_notenoughgoldfordecor"), 10f);


                ClearPreview();
                return;
            }

            // ClearPreview runs inside whichever confirm runs, so at most one of these two
            // branches does any work.
            if (_placingLineDecor) HandleConfirmLineDecor();
            if (_placingFreeDecor) HandleConfirmFreeDecor();
        }


        #region CORE

        /// <summary>
        /// Creates one decor piece at a cell, or does nothing if the cell already holds a building
        /// object or holds a road the definition cannot sit on.
        /// </summary>
        private void HandleDecorCreation(Vector3Int position)
        {
            var (x, _, z) = position.Deconstruct();

            var groundAtPosition = GridManager.GridBuilder.grid.GetGridObjectBuilding(x, z)?.Instance != null;
            if (groundAtPosition) return;

            var roadAtPosition = GridManager.GridBuilder.grid.GetGridObjectRoad(x, z)?.Instance != null;
            // With PlaceableOnRoad the piece shares the cell with the road, and the pathfinding
            // maps are updated for it at the end.
            if (roadAtPosition && !_decorDefinition.PlaceableOnRoad) return;

            var placementWorldPoint = GridManager.GridBuilder.grid.GetWorldPosition(x, z);
            // Created with identity rotation; the correct orientation comes later from
            // ApplyDecorRotations once all neighbours exist.
            var go = Instantiate(_decorDefinition.GetGameModel(_modelIndex), placementWorldPoint, Quaternion.identity);

            AddComponents(go);


            // Registering the object in the building slot is what lets neighbour checks and later
            // placements see this piece.
            var gridObject = new GridBuilder.GridObject(
                gridBuilder.grid,
                go,
                x,
                z,
                _decorDefinition,
                _modelIndex
            );

            gridBuilder.grid.SetGridObjectBuilding(x, z, gridObject);

            if (roadAtPosition) PathFinderMapUtils.UpdateRoadOnSpaceAndTimeMaps(x, z);
        }

        
        /// <summary>
        /// Runs only after every cell of the placement has been created and rotated. It charges the
        /// full previewed cost once, not per cell.
        /// </summary>
        private void FinalizeDecorPlacement()
        {
            // If some cells were skipped because they were occupied, the cost charged is still the
            // previewed cost.
            GoldHelper.RemoveGold(_cost);
            MonoSingleton<GlobalResourceManager>.Instance.ui.UpdateVisuals();
            MonoSingleton<SoundManager>.Instance.PlayEffect(_placementAudioClip);
            MonoSingleton<MilestoneManager>.Instance.ProcessBuildingMilestones();

            TooltipManager.HideAll();

            ClearPreview();
        }

        /// <summary>
        /// Gives a freshly instantiated decor its DecorBuilding data, a floor with collider, a
        /// minimap marker and, when configured, a tick-driven animator. Both HandleDecorCreation
        /// and Load use it.
        /// </summary>
        private void AddComponents(GameObject go)
        {
            // DecorativeBuildingTypeId records which definition created this piece.
            go.AddComponent<DecorBuilding>();
            var decorBuilding = go.GetComponent<DecorBuilding>();
            decorBuilding.DecorativeBuildingTypeId = _decorDefinition.BuildingTypeId;

            // FLOOR
            var floorParent = new GameObject("FloorParent");
            floorParent.transform.SetParent(go.transform);
            // The floor is centred on the footprint. For example, Width 2 and Height 1 put it at
            // local (5, y, 2.5).
            floorParent.transform.localPosition = new Vector3(
                2.5f * _decorDefinition.Width,
                go.transform.localPosition.y,
                2.5f * _decorDefinition.Height);
            floorParent.transform.localEulerAngles = new Vector3(0f, 0f, 0f);

            var floorHandle = Addressables.InstantiateAsync(
                "Assets/Adressables/Prefabs/EnvBase/Floor.prefab",
                floorParent.transform);
            var floor = floorHandle.WaitForCompletion();

            floor.transform.localPosition = new Vector3(0,0,0);
            // The collider spans Width by Height, with 1 on the third axis.
            floor.GetComponent<BoxCollider>().size = new Vector3(_decorDefinition.Width, _decorDefinition.Height, 1);

            var building = go.GetComponent<BaseBuilding>();
            building.Floor = floor;
            building.Floor.GetComponent<ShowOnHover>().building = building;
            building.name = _decorDefinition.GetLocalizedName();
            building.Name = _decorDefinition.GetLocalizedName();

            // The speed component is added only when the definition asks for an animator and a
            // child tagged BuildingAnimator is found.
            if (_decorDefinition.Animator)
            {
                var buildingAnimator =
                    TagHelper.FindComponentInChildWithTag<Animator>(go, "BuildingAnimator");
                if (buildingAnimator != null)
                {
                    var animTick = go.AddComponent<AnimationSpeedByTick>();
                    animTick.animator = buildingAnimator;
                }
            }

            // IsDecor chooses between the decor and building marker prefabs; both are parented to
            // the piece.
            var mapMarkerGO = _decorDefinition.IsDecor
                ? Addressables.InstantiateAsync("Assets/Adressables/Prefabs/EnvBase/MapMarkerDecor.prefab", go.transform).WaitForCompletion()
                : Addressables.InstantiateAsync("Assets/Adressables/Prefabs/EnvBase/MapMarkerBuilding.prefab", go.transform).WaitForCompletion();
            
            // The marker is centred on the footprint and scaled to cover it. For Width 3 and
            // Height 1 the position is (7.5, 0, 2.5) and the scale is (15, 1, 5).
            var xPosition = 2.5f * _decorDefinition.Width;
            var yPosition = 0;
            var zPosition = 2.5f * _decorDefinition.Height;

            var xScale = xPosition * 2;
            var yScale = 1;
            var zScale = zPosition * 2;
            
            mapMarkerGO.transform.localPosition = new Vector3(xPosition, yPosition, zPosition);
            mapMarkerGO.transform.localScale = new Vector3(xScale, yScale, zScale);
            mapMarkerGO.GetComponent<MapMarker>().defaultColour = _decorDefinition.MiniMapColor;

            // Initialize runs on the first MapMarker found among the children, after the default
            // colour has been set on the new marker.
            go.GetComponentInChildren<MapMarker>()?.Initialize(_decorDefinition, _decorDefinition.MiniMapColor);
        }

        #endregion

        #region LOADING

        /// <summary>
        /// Restores a saved piece with its id at a cell and skips it silently if the grid refuses
        /// the cell.
        /// </summary>
        public void Load(int gridX, int gridZ, Guid id)
        {
            var placementWorldPoint = gridBuilder.grid.GetWorldPosition(gridX, gridZ);
            // The object is built first with the prefab as its instance, so CanPlaceGridObject can
            // be asked before anything is instantiated.
            var gridObject = new GridBuilder.GridObject(
                gridBuilder.grid,
                _decorDefinition.GetGameModel(_modelIndex),
                gridX,
                gridZ,
                _decorDefinition,
                _modelIndex,
                id
            );

            // A rejected cell leaves no grid entry and no instantiated object.
            if (!gridBuilder.grid.CanPlaceGridObject(gridX, gridZ, gridObject.GridTypeDefinition))
                return;

            gridBuilder.grid.SetGridObject(gridX, gridZ, gridObject);

            var instance = Instantiate(
                _decorDefinition.GetGameModel(_modelIndex),
                placementWorldPoint,
                Quaternion.identity
            );

            AddComponents(instance);

            // Replaces the prefab reference held since construction with the live object, so
            // neighbour checks find a real Instance.
            gridObject.AssignNewInstance(instance);

            // Re-orients this piece and the connectable decor around it, because its arrival
            // changes their neighbour masks.
            ApplyDecorRotations(gridX, gridZ);
        }

        #endregion

        #region PREVIEWS

        /// <summary>
        /// A missing position always gets the invalid material.
        /// </summary>
        private Material GetMaterialToUse(Vector3Int? position)
        {
            if (!position.HasValue) return _invalidPlacementMaterial;
            return !position.Value.IsValidDecorPosition() ? _invalidPlacementMaterial : _validPlacementMaterial;
        }

        #region FREE DRAW

        /// <summary>
        /// Builds the free-draw path from cursor movement. A press starts a new path. Moving back
        /// onto the last or second-to-last cell removes the last cell, which lets the player undo
        /// by retracing. Any other move adds the cells returned between the previous and the
        /// current cell.
        /// </summary>
        private void HandlePlacingFreeDecor(bool isButtonDown)
        {
            var gridPosition = GetGridPosition();

            // A press falls through to the append below with _lastPosition already cleared, so the
            // path starts with the cursor cell alone.
            if (isButtonDown)
            {
                ClearPreview();
                _placingFreeDecor = true;
            }
            else if (_lastPosition == gridPosition)
            {
                return;
            }
            else if (_freeDrawPositions.Any())
            {
                // Backtrack example: with path A, B, C, moving from C back to B matches the
                // second-to-last cell, so C is removed and the path becomes A, B.
                if (_freeDrawPositions.Last() == gridPosition
                    || _freeDrawPositions.Count >= 2 && _freeDrawPositions.ElementAt(_freeDrawPositions.Count - 2) == gridPosition)
                {
                    _freeDrawPositions.Remove(_freeDrawPositions.Last());
                    _lastPosition = gridPosition;
                    return;
                }
            }

            // On the first call _lastPosition is null and the cursor cell is used for both ends.
            // Adding to the HashSet ignores cells already in the path.
            var pathPositions = (_lastPosition ?? gridPosition).GetFreeDrawPositionsBetween(gridPosition);
            _lastPosition = gridPosition;
            pathPositions.ForEach(position => _freeDrawPositions.Add(position));
        }


        /// <summary>
        /// Splits the path into valid and invalid cells and draws each group in one paged instanced
        /// call with the standalone quad.
        /// </summary>
        private void DrawFreeDecorPreview()
        {
            if (_freeDrawPositions.Count == 0) return;

            var validMatrices = _freeDrawPositions
                .ToList()
                .FindAll(ConnectableStrategyUtils.IsValidDecorPosition)
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.identity))
                .ToList();
            _standaloneMesh.DrawMeshInstancedPaged(_validPlacementMaterial, validMatrices);

            var invalidMatrices = _freeDrawPositions
                .ToList()
                .FindAll(pos => !pos.IsValidDecorPosition())
                .Select(pos => pos.ConvertToMatrix(Quaternion.identity))
                .ToList();
            _standaloneMesh.DrawMeshInstancedPaged(_invalidPlacementMaterial, invalidMatrices);
        }


        /// <summary>
        /// Validates and places the free path. The first and last cells may be invalid and are then
        /// skipped, but any invalid cell between them rejects the whole path.
        /// </summary>
        private void HandleConfirmFreeDecor()
        {
            // The first and last elements of the set are treated as the path's end cells.
            var startPosition = _freeDrawPositions.Count > 0 ? _freeDrawPositions.First() : null as Vector3Int?;
            var endPosition = _freeDrawPositions.Count > 0 ? _freeDrawPositions.Last() : null as Vector3Int?;

            if (startPosition.HasValue)
            {
                // The end cells are taken out of the set here so that the check below covers only
                // the cells between them; on failure ClearPreview discards the set anyway.
                _freeDrawPositions.Remove(startPosition.Value);
                if (endPosition.HasValue
                    && startPosition != endPosition)
                {
                    _freeDrawPositions.Remove(endPosition.Value);
                }
            }

            // An empty path also ends here with a toast and a reset.
            if (!startPosition.HasValue ||
                !endPosition.HasValue ||
                _freeDrawPositions.Any(pos => !pos.IsValidDecorPosition()))
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_road_invalid"), 10f);
                ClearPreview();
                return;
            }

            // A single-cell path is placed only when that cell is valid.
            if (startPosition == endPosition)
            {
                if (startPosition.Value.IsValidDecorPosition())
                {
                    HandleDecorCreation(startPosition.Value);
                    ApplyDecorRotations(startPosition.Value);
                    FinalizeDecorPlacement();
                }
                else
                {
                    ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_road_invalid"), 10f);

                    ClearPreview();
                }

                return;
            }
            
            // Invalid end cells are left out. The set, now without its ends, has already been
            // checked to hold only valid cells.
            var allPositions = new List<Vector3Int>();
            if (startPosition.Value.IsValidDecorPosition()) allPositions.Add(startPosition.Value);
            if (endPosition.Value.IsValidDecorPosition()) allPositions.Add(endPosition.Value);
            allPositions.AddRange(_freeDrawPositions);

            // Every cell is created before rotations are applied, so each piece sees all its new
            // neighbours when its mask is computed.
            allPositions.ForEach(HandleDecorCreation);
            ApplyDecorRotations(allPositions);

            FinalizeDecorPlacement();
        }
        
        #endregion

        #region LINE DRAW

        /// <summary>
        /// Updates the L-shaped line between the press cell and the cursor cell, including its two
        /// legs and its cost. Events that do not move the end cell change nothing.
        /// </summary>
        private void HandlePlacingLineDecor(bool isButtonDown)
        {
            var gridPosition = GetGridPosition();
            if (isButtonDown)
            {
                ClearPreview();

                _startPosition = gridPosition;
                _placingLineDecor = true;
            }
            else if (_startPosition == null || _endPosition == gridPosition)
            {
                return;
            }

            _endPosition = gridPosition;

            // With the cursor back on the start cell the line collapses to one cell, and the bend
            // direction is released so the next move can choose it again.
            if (_startPosition == _endPosition)
            {
                _directionHorizontal = null;
                _horizontalPositions.Clear();
                _verticalPositions.Clear();
                return;
            }

            // The bend direction is fixed on the first move away from the start and kept while
            // dragging, so the L does not flip as the cursor crosses the diagonal.
            _directionHorizontal ??= _startPosition.Value.IsHorizontal(_endPosition.Value);
            // When horizontal, the horizontal leg runs from the start to the corner and the
            // vertical leg from the corner to the end; otherwise the legs are swapped.
            _cornerPosition = _startPosition.Value.GetCornerPositionBetween(_endPosition.Value, _directionHorizontal.Value);

            if (_directionHorizontal.Value)
            {
                _horizontalPositions =
                    _startPosition.Value.GetHorizontalPositionsBetween(_cornerPosition.Value);
                _verticalPositions =
                    _endPosition.Value.GetVerticalPositionsBetween(_cornerPosition.Value);
            }
            else
            {
                _horizontalPositions =
                    _endPosition.Value.GetHorizontalPositionsBetween(_cornerPosition.Value);
                _verticalPositions =
                    _startPosition.Value.GetVerticalPositionsBetween(_cornerPosition.Value);
            }

            // Cost is start plus end, plus the corner only when there is a real bend, plus both
            // legs. A cell is never charged twice through a corner that coincides with an end.
            _cost = ConnectableStrategyUtils.CalculateDecorCost(_startPosition.Value, _decorDefinition);
            _cost += ConnectableStrategyUtils.CalculateDecorCost(_endPosition.Value, _decorDefinition);
            if (ConnectableStrategyUtils.HasCornerPosition(_startPosition.Value, _endPosition.Value))
                _cost += ConnectableStrategyUtils.CalculateDecorCost(_cornerPosition.Value, _decorDefinition);
            _cost += ConnectableStrategyUtils.CalculateDecorCost(_horizontalPositions, _decorDefinition);
            _cost += ConnectableStrategyUtils.CalculateDecorCost(_verticalPositions, _decorDefinition);
        }

        /// <summary>
        /// Draws the line preview. A single cell gets the standalone quad. Otherwise each end gets
        /// an end cap, the bend gets the corner mesh, and the legs get straight pieces, each tinted
        /// by its cell's validity.
        /// </summary>
        private void DrawLineDecorPreview()
        {
            if (_startPosition == null) return;

            // Start equal to end needs no corner or direction, so this case is handled before the
            // null checks below.
            if (_startPosition == _endPosition)
            {
                Graphics.DrawMesh(_standaloneMesh, _startPosition.Value.ConvertToMatrix(Quaternion.identity),
                    GetMaterialToUse(_startPosition), 0);
                return;
            }

            if (_endPosition == null || _cornerPosition == null || _directionHorizontal == null) return;

            // The start cap points toward the corner. When the start is itself the corner, as on a
            // straight line, it points toward the end instead.
            var startRotation = _startPosition.Value != _cornerPosition.Value
                ? _startPosition.Value.GetEndRotation(_cornerPosition.Value)
                : _startPosition.Value.GetEndRotation(_endPosition.Value);
            Graphics.DrawMesh(_endMesh, _startPosition.Value.ConvertToMatrix(startRotation),
                GetMaterialToUse(_startPosition), 0);

            // The end cap follows the same rule: it points toward the corner, or toward the start
            // when the end is the corner.
            var endRotation = _endPosition.Value != _cornerPosition.Value
                ? _endPosition.Value.GetEndRotation(_cornerPosition.Value)
                : _endPosition.Value.GetEndRotation(_startPosition.Value);
            Graphics.DrawMesh(_endMesh, _endPosition.Value.ConvertToMatrix(endRotation),
                GetMaterialToUse(_endPosition), 0);

            // The corner mesh is drawn only for a real bend; on a straight line the corner
            // coincides with an end and is already covered by its cap.
            if (ConnectableStrategyUtils.HasCornerPosition(_startPosition.Value, _endPosition.Value))
                Graphics.DrawMesh(
                    _cornerMesh,
                    _cornerPosition.Value.ConvertToMatrix(_startPosition.Value.GetCornerRotation(_endPosition.Value,
                        _directionHorizontal.Value)),
                    GetMaterialToUse(_cornerPosition), 0);


            // Straight pieces on the horizontal leg use identity rotation. Those on the vertical
            // leg are turned 90° about Y so the strip runs along Z.
            var validMatrices = _horizontalPositions
                .FindAll(ConnectableStrategyUtils.IsValidDecorPosition)
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.identity))
                .ToList();
            
            validMatrices.AddRange(_verticalPositions
                .FindAll(ConnectableStrategyUtils.IsValidDecorPosition)
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.Euler(0, 90f, 0))));
            _straightMesh.DrawMeshInstancedPaged(_validPlacementMaterial, validMatrices);

            var invalidMatrix = _horizontalPositions
                .FindAll(pos => !pos.IsValidDecorPosition())
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.identity))
                .ToList();
            
            invalidMatrix.AddRange(_verticalPositions
                .FindAll(pos => !pos.IsValidDecorPosition())
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.Euler(0, 90f, 0))));
            
            _straightMesh.DrawMeshInstancedPaged(_invalidPlacementMaterial, invalidMatrix);
        }

        /// <summary>
        /// Validates and places the line. Both legs and a real corner must all be valid, while
        /// invalid end cells are skipped rather than rejecting the line.
        /// </summary>
        private void HandleConfirmLineDecor()
        {
            if (_startPosition == null || _endPosition == null)
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_decor_invalid"), 10f);
                ClearPreview();
                return;
            }

            if (_startPosition == _endPosition)
            {
                if (_startPosition.Value.IsValidDecorPosition())
                {
                    HandleDecorCreation(_startPosition.Value);
                    ApplyDecorRotations(_startPosition.Value);
                    FinalizeDecorPlacement();
                }
                else
                {
                    ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_decor_invalid"), 10f);
                    ClearPreview();
                }

                return;
            }

            // A missing corner means the drag never left the start cell after the press, so there
            // is nothing to place.
            if (_cornerPosition == null
                || (ConnectableStrategyUtils.HasCornerPosition(_startPosition.Value, _endPosition.Value)
                    && !_cornerPosition.Value.IsValidDecorPosition())
                || _horizontalPositions.Any(pos => !pos.IsValidDecorPosition())
                || _verticalPositions.Any(pos => !pos.IsValidDecorPosition()))
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_decor_invalid"), 10f);
                ClearPreview();
                return;
            }

            // If the corner coincides with an end it appears twice in this list; the second
            // HandleDecorCreation call finds the cell occupied and returns.
            var positions = new List<Vector3Int>();
            if (_startPosition.Value.IsValidDecorPosition()) positions.Add(_startPosition.Value);
            if (_endPosition.Value.IsValidDecorPosition()) positions.Add(_endPosition.Value);
            if (_cornerPosition.Value.IsValidDecorPosition()) positions.Add(_cornerPosition.Value);
            positions.AddRange(_horizontalPositions);
            positions.AddRange(_verticalPositions);

            // All pieces are created before rotations so masks see the whole new line.
            positions.ForEach(HandleDecorCreation);

            ApplyDecorRotations(positions);

            FinalizeDecorPlacement();
        }

        #endregion

        #endregion

        #region MESH

        /// <summary>
        /// Builds the four preview meshes once per strategy. Each one is a flat shape in the XZ
        /// plane at y = 0, sized in cell units and centred on the cell origin.
        /// </summary>
        private void InitMeshes()
        {
            InitStandaloneMesh();
            InitStraightMesh();
            InitCornerMesh();
            InitEndMesh();
        }

        /// <summary>
        /// Builds a 0.8 × 0.8 square, 0.1 short of each cell edge, so neighbouring free-draw cells
        /// show as separate tiles.
        /// </summary>
        private void InitStandaloneMesh()
        {
            // Reuses an existing mesh; Clear below drops its old data before the new vertices and
            // indices are set.
            if (_standaloneMesh == null) _standaloneMesh = new Mesh();
            var vertices = new Vector3[]
            {
                new(-.4f, 0, -.4f),
                new(-.4f, 0, .4f),
                new(.4f, 0, -.4f),
                new(.4f, 0, .4f)
            };

            // Both triangles wind clockwise when seen from above, which makes the quad face up
            // toward the camera in Unity.
            var triangles = new[]
            {
                0, 1, 2,
                1, 3, 2
            };

            _standaloneMesh.Clear();
            _standaloneMesh.vertices = vertices;
            _standaloneMesh.triangles = triangles;
        }

        /// <summary>
        /// Builds a strip 1.0 long on X and 0.6 wide on Z that reaches both cell edges, so adjacent
        /// straight pieces join into a continuous band.
        /// </summary>
        private void InitStraightMesh()
        {
            if (_straightMesh == null) _straightMesh = new Mesh();
            var straightVertices = new Vector3[]
            {
                new(-.5f, 0, -.3f),
                new(-.5f, 0, .3f),
                new(.5f, 0, -.3f),
                new(.5f, 0, .3f)
            };

            var straightTriangles = new[]
            {
                0, 1, 2,
                1, 3, 2
            };

            _straightMesh.Clear();
            _straightMesh.vertices = straightVertices;
            _straightMesh.triangles = straightTriangles;
        }


        /// <summary>
        /// Builds an L shape from two quads. One spans X −0.5 to 0.3 across Z ±0.3, and the other
        /// spans Z −0.5 to −0.3 across X ±0.3, so it meets the −X and −Z cell edges.
        /// </summary>
        private void InitCornerMesh()
        {
            if (_cornerMesh == null) _cornerMesh = new Mesh();
            var cornerVertices = new Vector3[]
            {
                new(-.5f, 0, -.3f),
                new(-.5f, 0, .3f),
                new(.3f, 0, .3f),
                new(.3f, 0, -.3f),
                new(.3f, 0, -.5f),
                new(-.3f, 0, -.5f),
                new(-.3f, 0, -.3f)
            };

            // Vertices 0 to 3 form the X arm and vertices 3 to 6 the Z arm; the two arms share
            // vertex 3.
            var cornerTriangles = new[]
            {
                0, 1, 2,
                2, 3, 0,
                3, 4, 5,
                5, 6, 3
            };

            _cornerMesh.Clear();
            _cornerMesh.vertices = cornerVertices;
            _cornerMesh.triangles = cornerTriangles;
        }


        /// <summary>
        /// Builds a strip like the straight piece, but running from the −X edge to X = 0.3, so the
        /// cap joins its neighbour on one side and stops short on the other.
        /// </summary>
        private void InitEndMesh()
        {
            if (_endMesh == null) _endMesh = new Mesh();
            var endVertices = new Vector3[]
            {
                new(-.5f, 0, -.3f),
                new(-.5f, 0, .3f),
                new(.3f, 0, -.3f),
                new(.3f, 0, .3f)
            };

            var endTriangles = new[]
            {
                0, 1, 2,
                1, 3, 2
            };

            _endMesh.Clear();
            _endMesh.vertices = endVertices;
            _endMesh.triangles = endTriangles;
        }

        #endregion

        #region ROTATIONS

        /// <summary>
        /// Re-orients every connectable decor in the 3 × 3 block centred on a cell, the cell
        /// included, because a change there alters the masks of its neighbours.
        /// </summary>
        public void ApplyDecorRotations(Vector3Int position)
        {
            var (x, _, z) = position.Deconstruct();

            // Each cell's height is read from the world and passed as y, so neighbour matching
            // compares pieces on the same ground level.
            for (var xOffset = x - 1; xOffset <= x + 1; xOffset++)
            {
                for (var zOffset = z - 1; zOffset <= z + 1; zOffset++)
                {
                    var gridObject = gridBuilder.grid.GetGridObjectBuilding(xOffset, zOffset);
                    if (gridObject?.Instance == null) continue;
                    if (gridObject.GridTypeDefinition is not BuildingDefinition { IsConnectableDecor: true }) continue;

                    var height = WorldDataHelper.GetHeightForGlobalPosition(World.Instance, xOffset, zOffset);
                    RotateDecor(new Vector3Int(xOffset, height, zOffset), gridObject.Instance);
                }
            }
        }


        /// <summary>
        /// Same as the single-cell overload for many cells. The targets are gathered first so
        /// pieces shared by overlapping blocks are rotated once.
        /// </summary>
        public void ApplyDecorRotations(List<Vector3Int> positions)
        {
            // Tuple compares by value, so one piece reached from several placed cells enters the
            // set once.
            var decorsToRotate = new HashSet<Tuple<Vector3Int, GameObject>>();
            positions.ForEach(position =>
            {
                var (x, _, z) = position.Deconstruct();

                for (var xOffset = x - 1; xOffset <= x + 1; xOffset++)
                {
                    for (var zOffset = z - 1; zOffset <= z + 1; zOffset++)
                    {
                        var gridObject = gridBuilder.grid.GetGridObjectBuilding(xOffset, zOffset);
                        if (gridObject?.Instance == null) continue;
                        if (gridObject.GridTypeDefinition is not BuildingDefinition { IsConnectableDecor: true })
                            continue;

                        var height = WorldDataHelper.GetHeightForGlobalPosition(World.Instance, xOffset, zOffset);
                        decorsToRotate.Add(new Tuple<Vector3Int, GameObject>(new Vector3Int(xOffset, height, zOffset),
                            gridObject.Instance));
                    }
                }
            });

            // Rotation happens after every block has been scanned; each piece reads the final grid
            // state.
            foreach (var (vector3Int, gameObject) in decorsToRotate)
            {
                RotateDecor(vector3Int, gameObject);
            }
        }


        /// <summary>
        /// Grid-coordinate form used by Load; it behaves like the Vector3Int overload.
        /// </summary>
        public void ApplyDecorRotations(int worldX, int worldZ)
        {
            for (var xOffset = worldX - 1; xOffset <= worldX + 1; xOffset++)
            {
                for (var zOffset = worldZ - 1; zOffset <= worldZ + 1; zOffset++)
                {
                    var gridObject = gridBuilder.grid.GetGridObjectBuilding(xOffset, zOffset);
                    if (gridObject?.Instance == null) continue;
                    if (gridObject.GridTypeDefinition is not BuildingDefinition { IsConnectableDecor: true })
                        continue;

                    var height = WorldDataHelper.GetHeightForGlobalPosition(World.Instance, xOffset, zOffset);
                    RotateDecor(new Vector3Int(xOffset, height, zOffset), gridObject.Instance);
                }
            }
        }

        /// <summary>
        /// Sets one piece's orientation from its four-neighbour mask. When the service finds no
        /// orientation, the piece falls back to a standalone wall at 0°.
        /// </summary>
        private void RotateDecor(Vector3Int position, GameObject decor)
        {
            if (decor == null) return;

            var (x, _, z) = position.Deconstruct();
            var neighbours = CalculateDecorNeighbours(x, z, position.y); // use actual height

            // absEulerY is passed through unchanged to FixOrientation together with the
            // orientation.
            var (orientation, absEulerY) = _decorRotationService.ParseRotation(neighbours);

            if (orientation.HasValue)
                decor.GetComponent<DecorOrientationManager>()?.FixOrientation(orientation.Value, absEulerY);
            else
            {
                Debug.LogWarning("orientation not found, using default placement");
                decor.GetComponent<DecorOrientationManager>()
                    ?.FixOrientation(DecorOrientation.StandaloneWall, 0f);
            }
        }

        /// <summary>
        /// Builds a four-character mask of matching neighbours in the order −X, −Z, +X, +Z. For
        /// example, matches at +X and −X only give "1010".
        /// </summary>
        private string CalculateDecorNeighbours(int x, int z, int y)
        {
            // Each check overwrites one character in place, keeping the string four characters
            // long.
            var neighbours = new StringBuilder("0000");
            var current = gridBuilder.grid.GetGridObjectBuilding(x, z);

            if (IsValidNeighbour(x, z + 1, y, current)) neighbours.Remove(3, 1).Insert(3, "1");
            if (IsValidNeighbour(x + 1, z, y, current)) neighbours.Remove(2, 1).Insert(2, "1");
            if (IsValidNeighbour(x, z - 1, y, current)) neighbours.Remove(1, 1).Insert(1, "1");
            if (IsValidNeighbour(x - 1, z, y, current)) neighbours.Remove(0, 1).Insert(0, "1");

            return neighbours.ToString();
        }


        /// <summary>
        /// A neighbour counts only if it has a live instance, stands at the same ground height, and
        /// has a definition equal to the current piece's.
        /// </summary>
        private bool IsValidNeighbour(int x, int z, int y, GridBuilder.GridObject current)
        {
            var neighbour = gridBuilder.grid.GetGridObjectBuilding(x, z);

            // Different heights never connect, so a wall does not join across a step in the
            // terrain.
            if (neighbour?.Instance == null ||
                y != WorldDataHelper.GetHeightForGlobalPosition(World.Instance, x, z)) return false;

            var neighbourDefinition = neighbour.GridTypeDefinition;
            // When the current cell has no live instance, this strategy's definition is used for
            // the comparison instead.
            var currentDefinition = current.Instance != null ? current.GridTypeDefinition : _decorDefinition;
            return neighbourDefinition.Equals(currentDefinition);
        }

        #endregion

        #region DECOR INPUTS

        /// <summary>
        /// Classifies a primary-button event as starting line draw, starting free draw, or
        /// continuing whatever mode is already active.
        /// </summary>
        private class DecorInputs
        {
            public bool LineDecor { get; }
            public bool FreeDecor { get; }

            private DecorInputs(bool lineRoad, bool freeRoad)
            {
                LineDecor = lineRoad;
                FreeDecor = freeRoad;
            }

            /// <summary>
            /// A press with Repeat held starts free draw, a plain press starts line draw, and any
            /// non-press event (held or released) reports neither.
            /// </summary>
            public static DecorInputs ParseInputArgs(InputActionEventArgs eventArgs)
            {
                if (eventArgs.MatchesButtonDown(InputAction.InteractPrimary) &&
                    eventArgs.MatchesButton(InputAction.Repeat))
                    return StartingFreeRoad();

                if (!eventArgs.MatchesButtonDown(InputAction.InteractPrimary))
                    return NotStartingRoad();

                return StartingLineRoad();
            }


            private static DecorInputs StartingLineRoad()
            {
                return new DecorInputs(true, false);
            }

            private static DecorInputs StartingFreeRoad()
            {
                return new DecorInputs(false, true);
            }

            private static DecorInputs NotStartingRoad()
            {
                return new DecorInputs(false, false);
            }
        }

        #endregion
    }
}
