/*
 * Lets the player lay or remove road tiles on the grid by dragging in one of three modes: an
 * L-shaped line, a freehand path, or a filled rectangle. While the primary button is held, input
 * events go to HandlePlacingRoad, which stores the chosen cells and a running gold cost in fields
 * that all three modes share. Update redraws a mesh preview of those cells every frame. Releasing
 * the button runs HandleConfirmRoad, which checks gold and validity, creates or deletes the roads,
 * and then re-orients every road in the 3x3 block around each touched cell. Each new drag begins
 * with ClearPreview, because the modes share the start, end and direction fields. A road's
 * orientation comes from an eight-neighbour string that a rotation service turns into a mesh
 * orientation and angle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RensaTro.Audio;
using RensaTro.Enums;
using RensaTro.UI.Tooltip;
using ModCore;
using Pathfinding.CooperativePathfinding;
using UI;
using UI.RadialMenu;
using UnityEngine;
using Events;
using UnityEngine.AddressableAssets;
using Utils;

namespace RensaTro.GridMap.Scripts.GridStrategies
{
    /// <summary>
    /// Grid strategy that is active while a road type or the delete-road tool is selected. One
    /// instance serves every drag made with that selection, and CleanUp clears the cursor flags
    /// that the constructor set.
    /// </summary>
    public class RoadStrategy : GridStrategyBase
    {
        /// <summary>
        /// Set from a freehand button-down until the drag is confirmed or cleared. While it is set,
        /// HandlePlacingRoad sends every held-button event to the freehand handler, whatever the
        /// parsed inputs say.
        /// </summary>
        private bool _placingFreeRoad;
        /// <summary>
        /// Cell the cursor was in at the previous freehand update. It is null at the start of a
        /// drag, so the first segment runs from the start cell to itself and adds only that cell.
        /// </summary>
        private Vector3Int? _lastPosition;
        /// <summary>
        /// Cells of the freehand path. Because this is a set, a cell crossed twice is stored once
        /// and charged once. The confirm and delete handlers take its First and Last as the two
        /// ends of the path.
        /// </summary>
        private readonly HashSet<Vector3Int> _freeDrawPositions = new HashSet<Vector3Int>();

        /// <summary>
        /// Line-mode counterpart of _placingFreeRoad, and it routes drag events the same way.
        /// </summary>
        private bool _placingLineRoad;
        /// <summary>
        /// The two straight legs of the L-shaped line, one horizontal and one vertical.
        /// HandlePlacingLineRoad replaces both lists on every accepted cursor move instead of
        /// appending to them.
        /// </summary>
        private List<Vector3Int> _horizontalPositions = new List<Vector3Int>();
        private List<Vector3Int> _verticalPositions = new List<Vector3Int>();
        /// <summary>
        /// Bend of the L. GetCornerPositionBetween may return the start or the end cell here, so
        /// the code compares it with both before treating it as a separate cell.
        /// </summary>
        private Vector3Int? _cornerPosition;
        /// <summary>
        /// Preview-only meshes built in code by InitMeshes. Each is a flat shape in the y = 0 plane
        /// that ConvertToMatrix places and turns on a cell.
        /// </summary>
        private Mesh _standaloneMesh;
        private Mesh _straightMesh;
        private Mesh _cornerMesh;
        private Mesh _endMesh;

        /// <summary>
        /// Rectangle-mode counterpart of _placingFreeRoad and _placingLineRoad.
        /// </summary>
        private bool _placingRectangleRoad;
        /// <summary>
        /// Filled-rectangle cells split by role into interior, corner and border cells. Each corner
        /// and side entry also carries a yaw in degrees (0, 90, 180 or 270), which only the preview
        /// uses to turn its mesh.
        /// </summary>
        private readonly List<Vector3Int> _rectMiddlePositions = new List<Vector3Int>();
        private readonly List<Tuple<Vector3Int, int>> _rectCornerPositions = new List<Tuple<Vector3Int, int>>();
        private readonly List<Tuple<Vector3Int, int>> _rectSidePositions = new List<Tuple<Vector3Int, int>>();
        /// <summary>
        /// Cells of a rectangle drag that is one row or one column thick. The strip branch of
        /// HandlePlacingRectangleRoad replaces this list outright.
        /// </summary>
        private List<Vector3Int> _rectStraightPositions = new List<Vector3Int>();
        private Mesh _rectMiddleMesh;
        private Mesh _rectCornerMesh;
        private Mesh _rectSideMesh;

        /// <summary>
        /// Road type being placed. The constructor compares its RoadTypeId with the delete-road
        /// type to set _deleting.
        /// </summary>
        private readonly IRoadDefinition _roadDefinition;
        /// <summary>
        /// Passed to GetGameModel and stored in each GridObject to pick the prefab variant that is
        /// spawned.
        /// </summary>
        private readonly int _modelIndex;

        private readonly AudioClip _placementAudioClip;
        private readonly AudioClip _destructionAudioClip;
        /// <summary>
        /// The valid and invalid materials used by every preview draw. GetMaterialToUse and the
        /// batch draws choose between them per cell.
        /// </summary>
        private readonly Material _validPlacementMaterial;
        private readonly Material _invalidPlacementMaterial;
        /// <summary>
        /// Fixed in the constructor. When true, every preview uses the invalid material, no cost is
        /// added up, and confirming removes roads and connectable decor instead of placing roads.
        /// </summary>
        private readonly bool _deleting;
        /// <summary>
        /// Gold total of the current drag. The line and rectangle handlers recompute it on each
        /// move, and the freehand handler adds to it or subtracts from it. It is shown in the
        /// tooltip and charged by FinalizeRoadPlacement, and it stays 0 while deleting.
        /// </summary>
        private int _cost;

        /// <summary>
        /// Which leg of the line comes first from the start cell. It is locked at the first move
        /// away from the start, so the bend does not jump while dragging. It returns to null when
        /// the cursor comes back to the start cell. The rectangle strip branch also sets it for its
        /// preview.
        /// </summary>
        private bool? _directionHorizontal;
        /// <summary>
        /// Cell where a line or rectangle drag began. Freehand drags never set it, which also
        /// affects HandleCancelAndRadialMenu.
        /// </summary>
        private Vector3Int? _startPosition;
        /// <summary>
        /// Cell under the cursor at the latest line or rectangle update. Updates are skipped until
        /// the cursor leaves this cell.
        /// </summary>
        private Vector3Int? _endPosition;

        /// <summary>
        /// Turns the string from CalculateRoadNeighbours into an orientation and angle for
        /// RotateRoad.
        /// </summary>
        private readonly Rotations.RoadRotationService _roadRotationService = new Rotations.RoadRotationService();

        public RoadStrategy(GridBuilder gridBuilder, IRoadDefinition roadDefinition, int modelIndex = 0) : base(gridBuilder)
        {
            // WaitForCompletion waits synchronously for each addressable load, so the materials
            // and clips are ready before the constructor returns.
            _validPlacementMaterial = Addressables.LoadAssetAsync<Material>("Materials/ValidPlacement")
                .WaitForCompletion();
            _invalidPlacementMaterial = Addressables.LoadAssetAsync<Material>("Materials/InvalidPlacement")
                .WaitForCompletion();
            _placementAudioClip = Addressables
                .LoadAssetAsync<AudioClip>("Audio/SFX/Workstations/place_building").WaitForCompletion();
            _destructionAudioClip = Addressables.LoadAssetAsync<AudioClip>("Audio/SFX/UI/delete_road")
                .WaitForCompletion();
            
            _roadDefinition = roadDefinition;
            _modelIndex = modelIndex;

            // With a null definition, neither cursor flag is set and _deleting stays false.
            if (roadDefinition is not null)
            {
                // The delete tool is a road definition whose type id equals the DeleteRoad enum
                // value cast to long. Every mode therefore switches to deletion from this single
                // flag.
                _deleting = roadDefinition.RoadTypeId.Equals((long)RoadType.DeleteRoad);
                if (_deleting)
                {
                    CursorManager.Instance.DestroyingRoad = true;
                }
                else
                {
                    CursorManager.Instance.PlacingRoad = true;
                }
            }
            
            ConnectableStrategyUtils.ResetValidPositionsCache();
            // The seven preview meshes are built once here and reused by every drag this instance
            // handles.
            InitMeshes();
        }

        /// <summary>
        /// Dispatches one input event, and the three checks are independent of each other. A
        /// secondary press (while Alternative is not held) or a Menu press cancels. Any event with
        /// the primary button held updates the drag. A primary release confirms the drag.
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

            // This also fires on the button-down event itself, which is where RoadInputs reports
            // that a mode is starting.
            if (eventArgs.MatchesButton(InputAction.InteractPrimary))
            {
                HandlePlacingRoad(RoadInputs.ParseInputArgs(eventArgs));
            }

            if (eventArgs.MatchesButtonUp(InputAction.InteractPrimary))
            {
                HandleConfirmRoad();
            }
        }

        /// <summary>
        /// Graphics.DrawMesh only renders for the frame in which it is called, so the active mode's
        /// preview has to be submitted again on every Update. When no mode flag is set, nothing is
        /// drawn.
        /// </summary>
        public override void Update()
        {
            if (_placingLineRoad)
            {
                DrawLineRoadPreview();
            }

            if (_placingFreeRoad)
            {
                DrawFreeRoadPreview();
            }

            if (_placingRectangleRoad)
            {
                DrawRectangleRoadPreview();
            }
        }

        /// <summary>
        /// Ends any drag in progress by dropping the mode flags, endpoints, direction lock, bend
        /// and collected cells and by zeroing the cost. Update then stops drawing and the next
        /// button-down starts from empty state. Every confirm, delete and failure path ends here.
        /// </summary>
        public override void ClearPreview()
        {
            _cost = 0;
            _placingLineRoad = false;
            _placingFreeRoad = false;
            _placingRectangleRoad = false;
            _directionHorizontal = null;
            _startPosition = null;
            _endPosition = null;
            _cornerPosition = null;
            _horizontalPositions.Clear();
            _verticalPositions.Clear();

            _lastPosition = null;
            _freeDrawPositions.Clear();
            
            _rectMiddlePositions.Clear();

            TooltipManager.HideAll();
        }

        /// <summary>
        /// Resets both cursor flags, whichever one the constructor set.
        /// </summary>
        public override void CleanUp()
        {
            CursorManager.Instance.DestroyingRoad = false;
            CursorManager.Instance.PlacingRoad = false;
        }
        
        /// <summary>
        /// Handles cancelling and the radial menu on the secondary or menu input. A pending line or
        /// rectangle drag is cleared first. The selected road type is deselected when there was no
        /// pending drag, or when the radial menu handled the input.
        /// </summary>
        private void HandleCancelAndRadialMenu()
        {
            // Nothing happens while the pointer is over UI or the radial menu is already open, so
            // clicks meant for menus do not cancel a drag.
            if (ControlsManager.IsMouseOverUI() || RadialMenu.IsOpen())
            {
                return;
            }

            var handled = false;

            // If it appears we are not currently placing a road we execute the canceling of the building type
            if (_startPosition.HasValue)
            {
                ClearPreview();
                handled = true;
            }

            // In case handleRadialMenuInteract has side-effects on object state, we execute it independent of the 
            // other conditions
            var handled2 = HandleRadialMenuInteract();

            // Example: with no pending drag, handled is false and the road type is deselected.
            // With a pending line drag that the radial menu did not handle, only the preview is
            // cleared and the tool stays selected.
            if (!handled || handled2)
            {
                gridBuilder.ClearSelectedModelType();
            }
        }
        
        /// <summary>
        /// Called for every event with the primary button held. A mode that is already active keeps
        /// receiving updates. A new mode starts only when RoadInputs reports its button-down and no
        /// other mode is active, so at most one mode flag is set at a time.
        /// </summary>
        private void HandlePlacingRoad(RoadInputs roadInputs)
        {
            // don't allow placing roads via dragging with the mouse if it's over UI
            if (ControlsManager.IsMouseOverUI())
            {
                return;
            }
            
            // The parsed flag is passed on as isButtonDown. Later drag events parse to all false,
            // so they extend the current path instead of restarting it.
            if (_placingLineRoad || (roadInputs.LineRoad && !_placingFreeRoad && !_placingRectangleRoad))
            {
                HandlePlacingLineRoad(roadInputs.LineRoad);
            }

            if (_placingFreeRoad || (roadInputs.FreeRoad && !_placingLineRoad && !_placingRectangleRoad))
            {
                HandlePlacingFreeRoad(roadInputs.FreeRoad);
            }

            if (_placingRectangleRoad || (roadInputs.RectangleRoad && !_placingLineRoad && !_placingFreeRoad))
            {
                HandlePlacingRectangleRoad(roadInputs.RectangleRoad);
            }

            // The tooltip shows the running cost. It is skipped while the cost is 0, which
            // includes every delete drag.
            if (_cost != 0)
            {
                TooltipManager.ShowTooltipText($"<sprite=0>{_cost}", string.Empty, false);
            }
        }
        
        /// <summary>
        /// Runs on primary release. Placement is refused up front when gold is short. Deletes skip
        /// that check because their cost is always 0. At most one mode flag is set, so at most one
        /// of the six handlers below runs.
        /// </summary>
        private void HandleConfirmRoad()
        {
            if (!_deleting && !GoldHelper.HasEnoughGold(_cost))
            {
                // A shortfall cancels the whole drag instead of placing part of it.
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_notenoughgoldforroad"), 10f);
                ClearPreview();
                return;
            }
            
            if (_placingLineRoad && !_deleting)
            {
                HandleConfirmLineRoad();
            }

            if (_placingFreeRoad && !_deleting)
            {
                HandleConfirmFreeRoad();
            }

            if (_placingRectangleRoad && !_deleting)
            {
                HandleConfirmRectangleRoad();
            }
            
            if (_placingLineRoad && _deleting)
            {
                HandleDeleteLineRoad();
            }

            if (_placingFreeRoad && _deleting)
            {
                HandleDeleteFreeRoad();
            }

            if (_placingRectangleRoad && _deleting)
            {
                HandleDeleteRectangleRoad();
            }
        }
        /// <summary>
        /// Removes the road and any connectable decor on every cell of the previewed L, then
        /// re-orients what is left around those cells. The cells are not checked with
        /// IsValidRoadPosition.
        /// </summary>
        private void HandleDeleteLineRoad()
        {
            // A drag without both endpoints has nothing to delete, so only the preview is cleared.
            if (!_startPosition.HasValue || !_endPosition.HasValue)
            {
                ClearPreview();
                return;
            }

            // A drag that never left its start cell deletes just that cell and fixes its 3x3
            // neighbourhood.
            if (_startPosition == _endPosition)
            {
                HandleDeletion(_startPosition.Value);
                
                HandleRotations(_startPosition.Value);
            
                FinalizeRoadDeletion();
                return;
            }

            var positions = new List<Vector3Int>
            {
                _startPosition.Value,
                _endPosition.Value,
            };
            
            // The bend is added only when it is a third distinct cell. On a straight line it
            // coincides with an end that is already in the list.
            if (_cornerPosition.HasValue && _startPosition != _cornerPosition && _endPosition != _cornerPosition)
            {
                positions.Add(_cornerPosition.Value);
            }

            positions.AddRange(_horizontalPositions);
            positions.AddRange(_verticalPositions);
            
            positions.ForEach(HandleDeletion);
            
            // Rotations run after all deletions, so every surviving neighbour is oriented against
            // the final grid and not against a half-cleared one.
            HandleRotations(positions);

            FinalizeRoadDeletion();
        }
        
        /// <summary>
        /// Deletes the freehand path. Its First and Last cells are taken out of the set first, so
        /// they are not listed twice when the rest of the set is appended.
        /// </summary>
        private void HandleDeleteFreeRoad()
        {
            var start = _freeDrawPositions.Count > 0
                ? _freeDrawPositions.First()
                : (Vector3Int?)null;
            var end = _freeDrawPositions.Count > 0
                ? _freeDrawPositions.Last()
                : (Vector3Int?)null;

            if (start.HasValue)
            {
                _freeDrawPositions.Remove(start.Value);

                // For a one-cell path, start equals end and only one removal is made.
                if (end  != null && start != end)
                {
                    _freeDrawPositions.Remove(end.Value);
                }
            }
            
            // Both ends are null only when the path is empty.
            if (!start.HasValue || !end.HasValue)
            {
                ClearPreview();
                return;
            }
            
            if (start == end)
            {
                HandleDeletion(start.Value);
                
                HandleRotations(start.Value);
            
                FinalizeRoadDeletion();
                return;
            }

            var positionsToConnect = new List<Vector3Int>();

            // The ends are deleted only when IsValidRoadPosition accepts them. Every interior cell
            // left in the set is deleted without that check.
            if (ConnectableStrategyUtils.IsValidRoadPosition(start.Value, _roadDefinition))
            {
                positionsToConnect.Add(start.Value);
            }

            if (ConnectableStrategyUtils.IsValidRoadPosition(end.Value, _roadDefinition))
            {
                positionsToConnect.Add(end.Value);
            }
            
            positionsToConnect.AddRange(_freeDrawPositions);
            
            positionsToConnect.ForEach(HandleDeletion);
            
            HandleRotations(positionsToConnect);
            
            FinalizeRoadDeletion();
        }
        
        /// <summary>
        /// Deletes one of the three shapes that HandlePlacingRectangleRoad builds: a single cell, a
        /// one-thick strip, or a filled rectangle.
        /// </summary>
        private void HandleDeleteRectangleRoad()
        {
            if (!_startPosition.HasValue || !_endPosition.HasValue)
            {
                ClearPreview();
                return;
            }
            
            if (_startPosition == _endPosition)
            {
                HandleDeletion(_startPosition.Value);
                
                HandleRotations(_startPosition.Value);
            
                FinalizeRoadDeletion();
                return;
            }
            
            // A selection that shares x or z is one row or column. It is made of the two endpoints
            // plus _rectStraightPositions, and the role lists are not used.
            if (_startPosition.Value.x == _endPosition.Value.x || _startPosition.Value.z == _endPosition.Value.z)
            {
                HandleDeletion(_startPosition.Value);
                HandleDeletion(_endPosition.Value);
                
                _rectStraightPositions.ForEach(HandleDeletion);

                // The straight strip re-rotates roads and decor like the other delete paths.
                HandleRotations(_startPosition.Value);
                HandleRotations(_endPosition.Value);
                HandleRotations(_rectStraightPositions);

                FinalizeRoadDeletion();
                return;
            }
            
            // For a full rectangle, the stored yaws only matter to the preview, so only Item1 of
            // each tuple is used here.
            _rectMiddlePositions.ForEach(HandleDeletion);
            _rectCornerPositions.ForEach(x => HandleDeletion(x.Item1));
            _rectSidePositions.ForEach(x => HandleDeletion(x.Item1));

            HandleRotations(_rectMiddlePositions);
            HandleRotations(_rectCornerPositions.Select(x => x.Item1).ToList());
            HandleRotations(_rectSidePositions.Select(x => x.Item1).ToList());

            FinalizeRoadDeletion();
        }


        /// <summary>
        /// Each cell loses its road and any connectable decor building on it. The y component is
        /// ignored because grid lookups here use only x and z.
        /// </summary>
        private void HandleDeletion(Vector3Int position)
        {
            var (x, _, z) = position.Deconstruct();

            HandleRoadDeletion(x, z);
            HandleConnectableDecorDeletion(x, z);
        }

        /// <summary>
        /// Cells without a road instance are skipped, so empty cells in a selection raise no
        /// events. For a real road, the grid slot is reset to an empty GridObject before the
        /// GameObject is destroyed. The cell is then removed from the pathfinding space and time
        /// maps, and listeners are told through the road-deleted event.
        /// </summary>
        private void HandleRoadDeletion(int x, int z)
        {
            var existingObject = GridManager.GridBuilder.grid.GetGridObjectRoad(x, z);

            if (existingObject?.Instance == null)
            {
                return;
            }
            
            gridBuilder.grid.SetGridObjectRoad(x, z, new GridBuilder.GridObject(gridBuilder.grid, x, z));

            Destroy(existingObject.Instance);

            PathFinderMapUtils.RemoveRoadFromSpaceAndTimeMaps(x, z);
            
            // New road input, this could merge graph nodes
            MonoSingleton<EventManager>.Instance.CallRoadDeletedEvent(x, z);
        }

        /// <summary>
        /// Removes a building only when its definition is a BuildingDefinition with
        /// IsConnectableDecor set. Any other building on the cell stays.
        /// </summary>
        private void HandleConnectableDecorDeletion(int x, int z)
        {
            var existingObject = GridManager.GridBuilder.grid.GetGridObjectBuilding(x, z);

            if (existingObject?.Instance == null || existingObject.GridTypeDefinition is not BuildingDefinition { IsConnectableDecor: true})
            {
                return;
            }
            
            gridBuilder.grid.SetGridObjectBuilding(x, z, new GridBuilder.GridObject(gridBuilder.grid, x, z));

            Destroy(existingObject.Instance);
        }

        /// <summary>
        /// Re-orients roads first, then decor, using a short-lived DecorStrategy created with a
        /// null definition and cleaned up right after use. The single-cell overload below follows
        /// the same order.
        /// </summary>
        private void HandleRotations(List<Vector3Int> positions)
        {
            ApplyRoadRotations(positions);

            var decorStrategy = new DecorStrategy(gridBuilder, null);
            decorStrategy.ApplyDecorRotations(positions);
            decorStrategy.CleanUp();
        }
        
        private void HandleRotations(Vector3Int position)
        {
            ApplyRoadRotations(position);

            var decorStrategy = new DecorStrategy(gridBuilder, null);
            decorStrategy.ApplyDecorRotations(position);
            decorStrategy.CleanUp();
        }
        
        

        /// <summary>
        /// Deleting neither charges nor refunds gold. It only plays the delete sound and ends the
        /// drag.
        /// </summary>
        private void FinalizeRoadDeletion()
        {
            SoundManager.Instance.PlayEffect(_destructionAudioClip);

            ClearPreview();
        }

        /// <summary>
        /// Builds the freehand path as the cursor moves. Button-down wipes the previous state and
        /// adds the start cell by asking for the cells between that cell and itself. Later events
        /// do nothing until the cursor enters a different cell.
        /// </summary>
        private void HandlePlacingFreeRoad(bool isButtonDown)
        {
            var position = GetGridPosition();

            if (isButtonDown)
            {
                ClearPreview();
                _placingFreeRoad = true;
            }
            else
            {
                if (_lastPosition == position)
                {
                    return;
                }
                
                if (_freeDrawPositions.Any())
                {
                    // Moving back onto the newest cell or the one before it counts as undo. The
                    // newest cell is dropped and the cost computed for the cell under the cursor
                    // is subtracted. Example: with path A, B, C and the cursor moving from C back
                    // to B, C is removed.
                    if (_freeDrawPositions.Last() == position || (_freeDrawPositions.Count >= 2 && _freeDrawPositions.ElementAt(_freeDrawPositions.Count - 2) == position))
                    {
                        _freeDrawPositions.Remove(_freeDrawPositions.Last());
                        if (!_deleting)
                        {
                            _cost -=
                                ConnectableStrategyUtils.CalculateRoadCost(position, _roadDefinition);
                        }

                        // _lastPosition moves to the undo cell, so the next forward segment starts
                        // from there.
                        _lastPosition = position;
                        return;
                    }
                }
            }
            // GetFreeDrawPositionsBetween supplies the cells from the previous cell to the current
            // one. On the first call both are the start cell.
            var positions = ConnectableStrategyUtils.GetFreeDrawPositionsBetween(_lastPosition ?? position, position);
            _lastPosition = position;
            positions.ForEach(position =>
            {
                // HashSet ignores tiles already in the path, and their cost is not added again.
                if (_freeDrawPositions.Add(position) && !_deleting)
                {
                    _cost +=
                        ConnectableStrategyUtils.CalculateRoadCost(position, _roadDefinition);
                }
            });
        }

        /// <summary>
        /// Draws every path cell with the standalone square. When deleting, all cells use the
        /// invalid material. Otherwise the cells are split by IsValidRoadPosition into two
        /// instanced batches, one per material.
        /// </summary>
        private void DrawFreeRoadPreview()
        {
            if (_freeDrawPositions.Count == 0)
            {
                return;
            }

            if (_deleting)
            {
                // Turning the square by 90 degrees leaves its outline unchanged.
                var matrices = _freeDrawPositions.Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.Euler(0, 90, 0))).ToList();
                
                ConnectableStrategyUtils.DrawMeshInstancedPaged(_standaloneMesh, _invalidPlacementMaterial, matrices);
                
                return;
            }
            
            var matricesValid = _freeDrawPositions
                .ToList()
                .FindAll(pos => ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition))
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos)).ToList();

            ConnectableStrategyUtils.DrawMeshInstancedPaged(_standaloneMesh, _validPlacementMaterial, matricesValid);
            
            var matricesInvalid = _freeDrawPositions
                .ToList()
                .FindAll(pos => !ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition))
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos)).ToList();
            
            ConnectableStrategyUtils.DrawMeshInstancedPaged(_standaloneMesh, _invalidPlacementMaterial, matricesInvalid);
        }
        
        /// <summary>
        /// Places the freehand path. The two ends are taken out of the set and checked on their
        /// own. Any invalid interior cell rejects the whole path with a toast, while an invalid end
        /// is just left out.
        /// </summary>
        private void HandleConfirmFreeRoad()
        {
            var start = _freeDrawPositions.Count > 0
                ? _freeDrawPositions.First()
                : (Vector3Int?)null;
            var end = _freeDrawPositions.Count > 0
                ? _freeDrawPositions.Last()
                : (Vector3Int?)null;

            if (start.HasValue)
            {
                _freeDrawPositions.Remove(start.Value);

                if (end  != null && start != end)
                {
                    _freeDrawPositions.Remove(end.Value);
                }
            }
            
            if (!start.HasValue || !end.HasValue || _freeDrawPositions.Any(pos => !ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition)))
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_road_invalid"), 10f);
                ClearPreview();
                return;
            }
            
            // A one-cell path is placed only if that cell is valid. Otherwise a toast is shown and
            // the preview cleared.
            if (start == end)
            {
                if (ConnectableStrategyUtils.IsValidRoadPosition(start.Value, _roadDefinition))
                {
                    HandleRoadCreation(start.Value);

                    ApplyRoadRotations(start.Value);

                    FinalizeRoadPlacement();
                }
                else
                {
                    ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_road_invalid"), 10f);
                    ClearPreview();
                }

                return;
            }

            var positionsToConnect = new List<Vector3Int>();

            if (ConnectableStrategyUtils.IsValidRoadPosition(start.Value, _roadDefinition))
            {
                positionsToConnect.Add(start.Value);
            }

            if (ConnectableStrategyUtils.IsValidRoadPosition(end.Value, _roadDefinition))
            {
                positionsToConnect.Add(end.Value);
            }
            
            positionsToConnect.AddRange(_freeDrawPositions);
            
            // Every cell is created before any rotation, so each rotation sees the complete path
            // and not a half-built one.
            positionsToConnect.ForEach(HandleRoadCreation);
            
            ApplyRoadRotations(positionsToConnect);

            FinalizeRoadPlacement();
        }
        
        /// <summary>
        /// Updates the L-shaped line drag. Button-down records the start. Later events are ignored
        /// until the cursor leaves the current end cell. Each accepted move recomputes the bend,
        /// both legs and the whole cost from scratch.
        /// </summary>
        private void HandlePlacingLineRoad(bool isButtonDown)
        {
            var position = GetGridPosition();

            if (isButtonDown)
            {
                ClearPreview();
                _startPosition = position;
                _placingLineRoad = true;
            }
            else
            {
                if (!_startPosition.HasValue || _endPosition == position)
                {
                    return;
                }
            }

            _endPosition = position;

            // Back on the start cell, the drag is a single cell. The direction lock is released,
            // so the next move may pick a different first leg.
            if (_startPosition == _endPosition)
            {
                _directionHorizontal = null;
                _horizontalPositions.Clear();
                _verticalPositions.Clear();
                
                if (!_deleting)
                {
                    _cost = ConnectableStrategyUtils.CalculateRoadCost(_startPosition.Value, _roadDefinition);
                }

                return;
            }

            // IsHorizontal is evaluated only when no direction is locked yet. After that, the
            // stored value is reused even if the cursor swings onto the other axis.
            var isHorizontal = _directionHorizontal ?? (_directionHorizontal = ConnectableStrategyUtils.IsHorizontal(_startPosition.Value, _endPosition.Value)).Value;
            _cornerPosition = ConnectableStrategyUtils.GetCornerPositionBetween(_startPosition.Value, _endPosition.Value, isHorizontal);

            // When horizontal, the horizontal leg joins the start to the bend and the vertical leg
            // joins the end to the bend. Otherwise the roles of start and end swap between the two
            // legs.
            if (_directionHorizontal!.Value)
            {
                _horizontalPositions =
                    ConnectableStrategyUtils.GetHorizontalPositionsBetween(_startPosition.Value, _cornerPosition.Value);
                _verticalPositions =
                    ConnectableStrategyUtils.GetVerticalPositionsBetween(_endPosition.Value, _cornerPosition.Value);
            }
            else
            {
                _horizontalPositions =
                    ConnectableStrategyUtils.GetHorizontalPositionsBetween(_endPosition.Value, _cornerPosition.Value);
                _verticalPositions =
                    ConnectableStrategyUtils.GetVerticalPositionsBetween(_startPosition.Value, _cornerPosition.Value);
                
            }

            // Deletes keep _cost at 0, and FinalizeRoadDeletion never reads it.
            if (_deleting)
            {
                return;
            }
            
            // Cost is the start plus the end, plus the bend only when HasCornerPosition reports
            // one, plus both legs. It is rebuilt here rather than adjusted, so moving the cursor
            // back never leaves a stale total.
            _cost = ConnectableStrategyUtils.CalculateRoadCost(_startPosition.Value, _roadDefinition);
            _cost += ConnectableStrategyUtils.CalculateRoadCost(_endPosition.Value, _roadDefinition);
            if (ConnectableStrategyUtils.HasCornerPosition(_startPosition.Value, _endPosition.Value))
                _cost += ConnectableStrategyUtils.CalculateRoadCost(_cornerPosition.Value, _roadDefinition);
            _cost += ConnectableStrategyUtils.CalculateRoadCost(_horizontalPositions, _roadDefinition);
            _cost += ConnectableStrategyUtils.CalculateRoadCost(_verticalPositions, _roadDefinition);
        }

        /// <summary>
        /// Draws the line drag. The ends use the cap mesh turned toward the bend, or toward each
        /// other when the bend sits on an end. The bend uses the corner mesh. Leg cells use the
        /// straight mesh, unrotated for horizontal cells and turned 90 degrees for vertical ones.
        /// </summary>
        private void DrawLineRoadPreview()
        {
            if (_startPosition == null)
            {
                return;
            }

            // A single-cell drag is drawn as the standalone square, coloured by that cell's
            // validity.
            if (_startPosition == _endPosition)
            {
                Graphics.DrawMesh(_standaloneMesh, ConnectableStrategyUtils.ConvertToMatrix(_startPosition.Value), GetMaterialToUse(_startPosition), 0);
                return;
            }

            // HandlePlacingLineRoad sets the end, bend and direction together. If any of them is
            // missing, only the start could be drawn, and the start has been handled above.
            if (_endPosition == null || _cornerPosition == null || _directionHorizontal == null)
            {
                return;
            }

            var startRotation = _startPosition.Value != _cornerPosition.Value ? 
                ConnectableStrategyUtils.GetEndRotation(_startPosition.Value, _cornerPosition.Value) :
                ConnectableStrategyUtils.GetEndRotation(_startPosition.Value, _endPosition.Value);
            Graphics.DrawMesh(_endMesh, ConnectableStrategyUtils.ConvertToMatrix(_startPosition.Value, startRotation), GetMaterialToUse(_startPosition), 0);

            var endRotation = _endPosition.Value != _cornerPosition.Value ? 
                ConnectableStrategyUtils.GetEndRotation(_endPosition.Value, _cornerPosition.Value) :
                ConnectableStrategyUtils.GetEndRotation(_endPosition.Value, _startPosition.Value);
            Graphics.DrawMesh(_endMesh, ConnectableStrategyUtils.ConvertToMatrix(_endPosition.Value, endRotation), GetMaterialToUse(_endPosition), 0);

            if (ConnectableStrategyUtils.HasCornerPosition(_startPosition.Value, _endPosition.Value))
            {
                Graphics.DrawMesh(_cornerMesh, ConnectableStrategyUtils.ConvertToMatrix(_cornerPosition.Value, ConnectableStrategyUtils.GetCornerRotation(_startPosition.Value, _endPosition.Value, _directionHorizontal.Value)), GetMaterialToUse(_cornerPosition), 0);
            }
            
            // When deleting, every leg cell uses the invalid material and no validity check is
            // made.
            if (_deleting)
            {
                var invalidMatrices = _horizontalPositions
                    .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.identity)).ToList();
                
                invalidMatrices.AddRange(_verticalPositions
                    .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.Euler(0, 90, 0))));
                
                ConnectableStrategyUtils.DrawMeshInstancedPaged(_straightMesh, _invalidPlacementMaterial, invalidMatrices);
                return;
            }
            
            
            // Leg cells are split by validity into two batches, so each batch is drawn with a
            // single material.
            var validMatrices = _horizontalPositions
                .FindAll(pos => ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition))
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.identity)).ToList();
            
            validMatrices.AddRange(_verticalPositions
                .FindAll(pos => ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition))
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.Euler(0, 90, 0))));
            
            ConnectableStrategyUtils.DrawMeshInstancedPaged(_straightMesh, _validPlacementMaterial, validMatrices);
            
            var invalidMatricesInvalid = _horizontalPositions
                .FindAll(pos => !ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition))
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.identity)).ToList();
            
            invalidMatricesInvalid.AddRange(_verticalPositions
                .FindAll(pos => !ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition))
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.Euler(0, 90, 0))));

            ConnectableStrategyUtils.DrawMeshInstancedPaged(_straightMesh, _invalidPlacementMaterial, invalidMatricesInvalid);
        }
        
        /// <summary>
        /// Places the L only if the bend (when one exists) and every leg cell are valid. The start
        /// and end are not part of that check, and an invalid end is simply skipped. A single-cell
        /// drag is placed alone when valid.
        /// </summary>
        private void HandleConfirmLineRoad()
        {
            if (_startPosition == null || (_endPosition == null))
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_road_invalid"), 10f);
                ClearPreview();
                return;
            }
            
            if (_startPosition == _endPosition)
            {
                if (ConnectableStrategyUtils.IsValidRoadPosition(_startPosition.Value, _roadDefinition))
                {
                    HandleRoadCreation(_startPosition.Value);

                    ApplyRoadRotations(_startPosition.Value);

                    FinalizeRoadPlacement();
                }
                else
                {
                    ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_road_invalid"), 10f);
                    ClearPreview();
                }

                return;
            }
            
            // A missing bend here means HandlePlacingLineRoad never got past the single-cell case,
            // so it is treated as invalid too.
            if (_cornerPosition == null ||
                (ConnectableStrategyUtils.HasCornerPosition(_startPosition.Value, _endPosition.Value) && !ConnectableStrategyUtils.IsValidRoadPosition(_cornerPosition.Value, _roadDefinition)) ||
                _horizontalPositions.Any(pos => !ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition)) ||
                _verticalPositions.Any(pos => !ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition)))
                {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_road_invalid"), 10f);
                ClearPreview();
                return;
            }

            var positions = new List<Vector3Int>();

            if (ConnectableStrategyUtils.IsValidRoadPosition(_startPosition.Value, _roadDefinition))
            {
                positions.Add(_startPosition.Value);
            }
            
            if (ConnectableStrategyUtils.IsValidRoadPosition(_endPosition.Value, _roadDefinition))
            {
                positions.Add(_endPosition.Value);
            }
            // The bend is added whenever it is valid, even when it coincides with an end.
            // HandleRoadCreation returns early for a cell already holding a road with an equal
            // definition.
            if (ConnectableStrategyUtils.IsValidRoadPosition(_cornerPosition.Value, _roadDefinition))
            {
                positions.Add(_cornerPosition.Value);
            }
            
            positions.AddRange(_horizontalPositions);
            positions.AddRange(_verticalPositions);
            
            positions.ForEach(HandleRoadCreation);
            
            ApplyRoadRotations(positions);

            FinalizeRoadPlacement();
        }
        
        /// <summary>
        /// Builds all seven preview meshes. Each Init method creates its Mesh only once and clears
        /// it before filling it, so a repeat call rebuilds the same objects.
        /// </summary>
        private void InitMeshes()
        {
            InitStandaloneMesh();
            InitStraightMesh();
            InitCornerMesh();
            InitEndMesh();
            InitRectMiddleMesh();
            InitRectCornerMesh();
            InitRectSideMesh();
        }

        /// <summary>
        /// A 0.8 by 0.8 square centred on the cell, 0.1 inside the ±0.5 edges that the other meshes
        /// use. It marks single cells and freehand paths.
        /// </summary>
        private void InitStandaloneMesh()
        {
            if (_standaloneMesh is null)
            {
                _standaloneMesh = new Mesh();
            }

            var vertices = new[]
            {
                new Vector3(-0.4f, 0, -0.4f),
                new Vector3(-0.4f, 0, 0.4f),
                new Vector3(0.4f, 0, -0.4f),
                new Vector3(0.4f, 0, 0.4f)
            };

            // Both triangles wind clockwise when seen from +y, which Unity treats as the front
            // face, so the quad shows from above.
            var triangles = new[] {0, 1, 2, 1, 3, 2};

            _standaloneMesh.Clear();
            _standaloneMesh.vertices = vertices;
            _standaloneMesh.triangles = triangles;
        }
        
        /// <summary>
        /// Spans the full cell along x (−0.5 to 0.5) and is 0.6 wide in z, so consecutive
        /// horizontal cells join edge to edge. Vertical legs use it turned 90 degrees.
        /// </summary>
        private void InitStraightMesh()
        {
            if (_straightMesh is null)
            {
                _straightMesh = new Mesh();
            }

            var vertices = new[]
            {
                new Vector3(-0.5f, 0, -0.3f),
                new Vector3(-0.5f, 0, 0.3f),
                new Vector3(0.5f, 0, -0.3f),
                new Vector3(0.5f, 0, 0.3f)
            };

            var triangles = new[] {0, 1, 2, 1, 3, 2};

            _straightMesh.Clear();
            _straightMesh.vertices = vertices;
            _straightMesh.triangles = triangles;
        }
        
        /// <summary>
        /// An L made of two quads. One arm runs from the −x edge to x = 0.3. The other drops from z
        /// = −0.3 to the −z edge between x = ±0.3. GetCornerRotation turns the L to join the two
        /// legs.
        /// </summary>
        private void InitCornerMesh()
        {
            if (_cornerMesh is null)
            {
                _cornerMesh = new Mesh();
            }
            var vertices = new[]
            {
               new Vector3(-0.5f, 0, -0.3f),
               new Vector3(-0.5f, 0, 0.3f),
               new Vector3(0.3f, 0, 0.3f),
               new Vector3(0.3f, 0, -0.3f),
               new Vector3(0.3f, 0, -0.5f),
               new Vector3(-0.3f, 0, -0.5f),
               new Vector3(-0.3f, 0, -0.3f)
            };

            // The first pair of triangles covers x −0.5 to 0.3 and z ±0.3. The second pair covers
            // x ±0.3 and z −0.5 to −0.3.
            var triangles = new[] {0, 1, 2,2, 3, 0, 3, 4, 5, 5, 6, 3};

            _cornerMesh.Clear();
            _cornerMesh.vertices = vertices;
            _cornerMesh.triangles = triangles;
        }
        
        /// <summary>
        /// Like the straight strip but stopping at x = 0.3, so only the −x side reaches the cell
        /// edge. GetEndRotation decides which neighbour that side faces.
        /// </summary>
        private void InitEndMesh()
        {
            if (_endMesh is null)
            {
                _endMesh = new Mesh();
            }

            var vertices = new[]
            {
                new Vector3(-0.5f, 0, -0.3f),
                new Vector3(-0.5f, 0, 0.3f),
                new Vector3(0.3f, 0, -0.3f),
                new Vector3(0.3f, 0, 0.3f),
            };

            var triangles = new[] {0, 1, 2, 1, 3, 2};

            _endMesh.Clear();
            _endMesh.vertices = vertices;
            _endMesh.triangles = triangles;
        }
        
        
        /// <summary>
        /// Covers the whole cell, so adjacent interior cells merge into one solid area.
        /// </summary>
        private void InitRectMiddleMesh()
        {
            if (_rectMiddleMesh is null)
            {
                _rectMiddleMesh = new Mesh();
            }

            var vertices = new[]
            {
                new Vector3(-0.5f, 0, -0.5f),
                new Vector3(-0.5f, 0, 0.5f),
                new Vector3(0.5f, 0, -0.5f),
                new Vector3(0.5f, 0, 0.5f),
            };

            var triangles = new[] {0, 1, 2, 1, 3, 2};

            _rectMiddleMesh.Clear();
            _rectMiddleMesh.vertices = vertices;
            _rectMiddleMesh.triangles = triangles;
        }

        /// <summary>
        /// Covers x and z from −0.5 to 0.3, touching the −x and −z edges with a 0.2 margin on the
        /// other two. Each corner's stored yaw turns it into place.
        /// </summary>
        private void InitRectCornerMesh()
        {
            if (_rectCornerMesh is null)
            {
                _rectCornerMesh = new Mesh();
            }

            var vertices = new[]
            {
                new Vector3(-0.5f, 0, -0.5f),
                new Vector3(-0.5f, 0, 0.3f),
                new Vector3(0.3f, 0, -0.5f),
                new Vector3(0.3f, 0, 0.3f),
            };

            var triangles = new[] {0, 1, 2, 1, 3, 2};

            _rectCornerMesh.Clear();
            _rectCornerMesh.vertices = vertices;
            _rectCornerMesh.triangles = triangles;
        }

        /// <summary>
        /// Full length along x and from z −0.5 to 0.3, leaving a 0.2 margin on one side. Each side
        /// cell's stored yaw turns that margin.
        /// </summary>
        private void InitRectSideMesh()
        {
            if (_rectSideMesh is null)
            {
                _rectSideMesh = new Mesh();
            }

            var vertices = new[]
            {
                new Vector3(-0.5f, 0, -0.5f),
                new Vector3(-0.5f, 0, 0.3f),
                new Vector3(0.5f, 0, -0.5f),
                new Vector3(0.5f, 0, 0.3f),
            };

            var triangles = new[] {0, 1, 2, 1, 3, 2};

            _rectSideMesh.Clear();
            _rectSideMesh.vertices = vertices;
            _rectSideMesh.triangles = triangles;
        }
        
        /// <summary>
        /// Recomputes the rectangle drag whenever the cursor changes cell. Button-down records the
        /// start. After that come the end, and then either a single cell, a one-thick strip, or a
        /// full sort of every cell into corner, side and middle roles.
        /// </summary>
        private void HandlePlacingRectangleRoad(bool isButtonDown)
        {
            var position = GetGridPosition();

            if (isButtonDown)
            {
                ClearPreview();

                _startPosition = position;
                _placingRectangleRoad = true;
            }
            else
            {
                if (_startPosition == null || _endPosition == position)
                {
                    return;
                }
            }

            _endPosition = position;

            // The role lists are cleared first because the classification below only appends to
            // them.
            _rectMiddlePositions.Clear();
            _rectCornerPositions.Clear();
            _rectSidePositions.Clear();
            _rectStraightPositions.Clear();
            
            if (_startPosition == _endPosition)
            {
                _rectMiddlePositions.Clear();
                _rectCornerPositions.Clear();
                _rectSidePositions.Clear();
                _rectStraightPositions.Clear();
                
                if (!_deleting)
                {
                    _cost = ConnectableStrategyUtils.CalculateRoadCost(_startPosition.Value, _roadDefinition);
                }

                return;
            }
            
            // MapRectangularSelection gives the two opposite corners of the selection. Below, a
            // cell's z is compared with their y component.
            var (start, end) = ConnectableStrategyUtils.MapRectangularSelection(_startPosition.Value, _endPosition.Value);

            // A selection one cell thick becomes a straight strip from start to end. Its cost is
            // the start plus the end plus the strip, and it has no corner or side cells.
            if (start.x == end.x || start.y == end.y)
            {
                _directionHorizontal = ConnectableStrategyUtils.IsHorizontal(_startPosition.Value, _endPosition.Value);

                _rectStraightPositions = _directionHorizontal.Value
                    ? ConnectableStrategyUtils.GetHorizontalPositionsBetween(_startPosition.Value, _endPosition.Value)
                    : ConnectableStrategyUtils.GetVerticalPositionsBetween(_startPosition.Value, _endPosition.Value);

                if (_deleting)
                {
                    return;
                }
                
                _cost = ConnectableStrategyUtils.CalculateRoadCost(_startPosition.Value, _roadDefinition);
                _cost += ConnectableStrategyUtils.CalculateRoadCost(_endPosition.Value, _roadDefinition);
                _cost += ConnectableStrategyUtils.CalculateRoadCost(_rectStraightPositions, _roadDefinition);
                
                return;
            }
            
            // A cell's role comes from the bounds it touches. Corners get (start.x, start.y) 180,
            // (start.x, end.y) 270, (end.x, start.y) 90 and (end.x, end.y) 0. Sides on x = start.x
            // get 270, on x = end.x 90, on z = start.y 180 and on z = end.y 0. Example: these
            // rules split a 3 by 3 block into 4 corners, 4 sides and 1 middle, and a 2 by 3 block
            // into 4 corners, 2 sides and no middle.
            var positions = ConnectableStrategyUtils.GetRectanglePositionsBetween(start, end);
            
            positions.ForEach(position =>
            {
                if (position.x == start.x)
                {
                    if (position.z == start.y)
                    {
                        _rectCornerPositions.Add(new Tuple<Vector3Int, int>(position, 180));
                    }
                    else if (position.z == end.y)
                    {
                        _rectCornerPositions.Add(new Tuple<Vector3Int, int>(position, 270));
                    }
                    else
                    {
                        _rectSidePositions.Add(new Tuple<Vector3Int, int>(position, 270));
                    }
                }
                else if (position.x == end.x)
                {
                    if (position.z == start.y)
                    {
                        _rectCornerPositions.Add(new Tuple<Vector3Int, int>(position, 90));
                    }
                    else if (position.z == end.y)
                    {
                        _rectCornerPositions.Add(new Tuple<Vector3Int, int>(position, 0));
                    }
                    else
                    {
                        _rectSidePositions.Add(new Tuple<Vector3Int, int>(position, 90));
                    }
                }
                else if (position.z == start.y)
                {
                    _rectSidePositions.Add(new Tuple<Vector3Int, int>(position, 180));
                }
                else if (position.z == end.y)
                {
                    _rectSidePositions.Add(new Tuple<Vector3Int, int>(position, 0));
                }
                else
                {
                    _rectMiddlePositions.Add(position);
                }
            });
            
            if (_deleting)
            {
                return;
            }
            
            // Every cell is in exactly one role list, so summing the three lists counts each cell
            // once.
            _cost = ConnectableStrategyUtils.CalculateRoadCost(_rectMiddlePositions, _roadDefinition);
            _cost += ConnectableStrategyUtils.CalculateRoadCost(_rectCornerPositions.Select(pos => pos.Item1), _roadDefinition);
            _cost += ConnectableStrategyUtils.CalculateRoadCost(_rectSidePositions.Select(pos => pos.Item1), _roadDefinition);
        }

        /// <summary>
        /// Draws the rectangle drag. A single cell is drawn as the standalone square. A strip is
        /// drawn as two facing caps plus straight cells. A filled rectangle is drawn with middle,
        /// corner and side meshes, each turned by its stored yaw.
        /// </summary>
        private void DrawRectangleRoadPreview()
        {
            if (_startPosition == null)
            {
                return;
            }
            
            if (_startPosition == _endPosition)
            {
                Graphics.DrawMesh(_standaloneMesh, ConnectableStrategyUtils.ConvertToMatrix(_startPosition.Value), GetMaterialToUse(_startPosition), 0);
                return;
            }
            
            if (_endPosition == null)
            {
                return;
            }
            
            // Strip case: the caps face each other and the straight cells all share one rotation,
            // taken from the locked direction.
            if (_startPosition.Value.x == _endPosition.Value.x || _startPosition.Value.z == _endPosition.Value.z)
            {
                Graphics.DrawMesh(_endMesh, ConnectableStrategyUtils.ConvertToMatrix(_startPosition.Value, ConnectableStrategyUtils.GetEndRotation(_startPosition.Value, _endPosition.Value)), GetMaterialToUse(_startPosition), 0);
                 Graphics.DrawMesh(_endMesh, ConnectableStrategyUtils.ConvertToMatrix(_endPosition.Value, ConnectableStrategyUtils.GetEndRotation(_endPosition.Value, _startPosition.Value)), GetMaterialToUse(_endPosition), 0);
                 
                 // _directionHorizontal is set in the strip branch of HandlePlacingRectangleRoad
                 // before any strip cells exist.
                 var rotation = _directionHorizontal!.Value ? Quaternion.identity : Quaternion.Euler(0, 90, 0);

                 if (!_rectStraightPositions.Any())
                 {
                     return;
                 }
                 
                 if (_deleting)
                 {
                     var invalidMatrices = _rectStraightPositions
                         .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, rotation)).ToList();
                
                     ConnectableStrategyUtils.DrawMeshInstancedPaged(_straightMesh, _invalidPlacementMaterial, invalidMatrices);
                     
                     return;
                 }
            
            
                 var validStraightMatrices = _rectStraightPositions
                     .FindAll(pos => ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition))
                     .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, rotation)).ToList();
            
            
                 ConnectableStrategyUtils.DrawMeshInstancedPaged(_straightMesh, _validPlacementMaterial, validStraightMatrices);
            
                 var invalidStraightMatrices = _rectStraightPositions
                     .FindAll(pos => !ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition))
                     .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, rotation)).ToList();

                 ConnectableStrategyUtils.DrawMeshInstancedPaged(_straightMesh, _invalidPlacementMaterial, invalidStraightMatrices); 
            }
            
            // When deleting, every role uses the invalid material and no validity check is made.
            if (_deleting)
            {
                var invalidMiddleMatrices = _rectMiddlePositions
                    .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.identity)).ToList();
                
                ConnectableStrategyUtils.DrawMeshInstancedPaged(_rectMiddleMesh, _invalidPlacementMaterial, invalidMiddleMatrices);
                
                var invalidCornerMatrices = _rectCornerPositions
                    .Select(x => ConnectableStrategyUtils.ConvertToMatrix(x.Item1, Quaternion.Euler(0, x.Item2, 0))).ToList();
                
                ConnectableStrategyUtils.DrawMeshInstancedPaged(_rectCornerMesh, _invalidPlacementMaterial, invalidCornerMatrices);
                
                var invalidSideMatrices = _rectSidePositions
                    .Select(x => ConnectableStrategyUtils.ConvertToMatrix(x.Item1, Quaternion.Euler(0, x.Item2, 0))).ToList();

                ConnectableStrategyUtils.DrawMeshInstancedPaged(_rectSideMesh, _invalidPlacementMaterial, invalidSideMatrices);
                
                return;
            }
            
            // Each role is split into a valid batch and an invalid batch, so every instanced draw
            // uses one mesh and one material.
            var validMatrices = _rectMiddlePositions
                .FindAll(pos => ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition))
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.identity)).ToList();
            
            ConnectableStrategyUtils.DrawMeshInstancedPaged(_rectMiddleMesh, _validPlacementMaterial, validMatrices);
            
            var invalidMatricesInvalid = _rectMiddlePositions
                .FindAll(pos => !ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition))
                .Select(pos => ConnectableStrategyUtils.ConvertToMatrix(pos, Quaternion.identity)).ToList();

            ConnectableStrategyUtils.DrawMeshInstancedPaged(_rectMiddleMesh, _invalidPlacementMaterial, invalidMatricesInvalid);
            
            var cornerValidMatrices = _rectCornerPositions
                .FindAll(x => ConnectableStrategyUtils.IsValidRoadPosition(x.Item1, _roadDefinition))
                .Select(x => ConnectableStrategyUtils.ConvertToMatrix(x.Item1, Quaternion.Euler(0, x.Item2, 0))).ToList();
            
            ConnectableStrategyUtils.DrawMeshInstancedPaged(_rectCornerMesh, _validPlacementMaterial, cornerValidMatrices);
            
            var cornerInvalidMatrices = _rectCornerPositions
                .FindAll(x => !ConnectableStrategyUtils.IsValidRoadPosition(x.Item1, _roadDefinition))
                .Select(x => ConnectableStrategyUtils.ConvertToMatrix(x.Item1, Quaternion.Euler(0, x.Item2, 0))).ToList();

            ConnectableStrategyUtils.DrawMeshInstancedPaged(_rectCornerMesh, _invalidPlacementMaterial, cornerInvalidMatrices);
            
            var sideValidMatrices = _rectSidePositions
                .FindAll(x => ConnectableStrategyUtils.IsValidRoadPosition(x.Item1, _roadDefinition))
                .Select(x => ConnectableStrategyUtils.ConvertToMatrix(x.Item1, Quaternion.Euler(0, x.Item2, 0))).ToList();
            
            ConnectableStrategyUtils.DrawMeshInstancedPaged(_rectSideMesh, _validPlacementMaterial, sideValidMatrices);
            
            var sideInvalidMatrices = _rectSidePositions
                .FindAll(x => !ConnectableStrategyUtils.IsValidRoadPosition(x.Item1, _roadDefinition))
                .Select(x => ConnectableStrategyUtils.ConvertToMatrix(x.Item1, Quaternion.Euler(0, x.Item2, 0))).ToList();

            ConnectableStrategyUtils.DrawMeshInstancedPaged(_rectSideMesh, _invalidPlacementMaterial, sideInvalidMatrices);
        }
        
        /// <summary>
        /// Places a rectangle only when every cell in it is valid. A single invalid cell rejects
        /// the whole selection with a toast, whereas the line and freehand modes leave out an
        /// invalid end.
        /// </summary>
        private void HandleConfirmRectangleRoad()
        {
            if (_startPosition == null || (_endPosition == null))
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_road_invalid"), 10f);
                ClearPreview();
                return;
            }

            if (_startPosition == _endPosition)
            {
                if (ConnectableStrategyUtils.IsValidRoadPosition(_startPosition.Value, _roadDefinition))
                {
                    HandleRoadCreation(_startPosition.Value);

                    ApplyRoadRotations(_startPosition.Value);

                    FinalizeRoadPlacement();
                }
                else
                {
                    ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_road_invalid"), 10f);
                    ClearPreview();
                }

                return;
            }
            
            if (_startPosition.Value.x == _endPosition.Value.x || _startPosition.Value.z == _endPosition.Value.z)
            {
                // The strip is all-or-nothing too. Its start, end and every straight cell must be
                // valid.
                if (!ConnectableStrategyUtils.IsValidRoadPosition(_startPosition.Value, _roadDefinition) ||
                !ConnectableStrategyUtils.IsValidRoadPosition(_endPosition.Value, _roadDefinition) ||
                _rectStraightPositions.Any(pos => !ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition)))
                {
                    ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_road_invalid"), 10f);
                    ClearPreview();
                    return;
                }

                HandleRoadCreation(_startPosition.Value);
                HandleRoadCreation(_endPosition.Value);
                
                _rectStraightPositions.ForEach(HandleRoadCreation);

                ApplyRoadRotations(_startPosition.Value);
                ApplyRoadRotations(_endPosition.Value);
                ApplyRoadRotations(_rectStraightPositions);

                FinalizeRoadPlacement();
                return;
            }
            
            // The whole filled rectangle is checked before any cell is created, so a rejection
            // leaves the grid unchanged.
            if (_rectMiddlePositions.Any(pos => !ConnectableStrategyUtils.IsValidRoadPosition(pos, _roadDefinition)) ||
                _rectCornerPositions.Any(x => !ConnectableStrategyUtils.IsValidRoadPosition(x.Item1, _roadDefinition)) ||
                _rectSidePositions.Any(x => !ConnectableStrategyUtils.IsValidRoadPosition(x.Item1, _roadDefinition)))
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_road_invalid"), 10f);
                ClearPreview();
                return;
            }

            // All cells are created before any rotation pass, so each pass sees the finished
            // rectangle.
            _rectMiddlePositions.ForEach(HandleRoadCreation);
            _rectCornerPositions.ForEach(x => HandleRoadCreation(x.Item1));
            _rectSidePositions.ForEach(x => HandleRoadCreation(x.Item1));

            ApplyRoadRotations(_rectMiddlePositions);
            ApplyRoadRotations(_rectCornerPositions.Select(x => x.Item1).ToList());
            ApplyRoadRotations(_rectSidePositions.Select(x => x.Item1).ToList());

            FinalizeRoadPlacement();
        }
        
        /// <summary>
        /// Creates one road cell. A cell that already holds a road with an equal definition is left
        /// as it is. A different road there is removed first, by the same steps as
        /// HandleRoadDeletion. The new prefab is then spawned and registered.
        /// </summary>
        private void HandleRoadCreation(Vector3Int position)
        {
            var (x, y, z) = position.Deconstruct();

            var existingObject = GridManager.GridBuilder.grid.GetGridObjectRoad(x, z);

            if (existingObject?.Instance != null)
            {
                if (_roadDefinition.Equals(existingObject.GridTypeDefinition))
                {
                    return;
                }
                
                gridBuilder.grid.SetGridObjectRoad(x, z, new GridBuilder.GridObject(gridBuilder.grid, x, z));

                Destroy(existingObject.Instance);

                PathFinderMapUtils.RemoveRoadFromSpaceAndTimeMaps(x, z);
                
                // New road input, this could merge graph nodes
                MonoSingleton<EventManager>.Instance.CallRoadDeletedEvent(x, z);
            }

            // The prefab is placed at the cell's world position with no rotation. RotateRoad later
            // orients it through its RoadOrientationManager.
            var worldPosition = GridManager.GridBuilder.grid.GetWorldPosition(x, z);
            var gameObject = Instantiate(_roadDefinition.GetGameModel(_modelIndex), worldPosition, Quaternion.identity, GridManager.roadParentCollection);
            // A MapMarker on the prefab is optional, and it is initialised only when present.
            gameObject.GetComponentInChildren<MapMarker>()?.Initialize(_roadDefinition);

            var gridObject = new GridBuilder.GridObject(gridBuilder.grid, gameObject, x, z,
                _roadDefinition, _modelIndex);

            gridBuilder.grid.SetGridObjectRoad(x, z, gridObject);

            // Pathfinding gets the cell at height y from the given position, with the definition's
            // traffic capacity.
            PathFinderMapUtils.AddRoadToSpaceAndTimeMaps(x, z, y, _roadDefinition.TrafficCapacity);
        }

        private void FinalizeRoadPlacement()
        {
            // Costs are not summed while deleting, so _cost stays 0 in that case.
            GoldHelper.RemoveGold(_cost);
            // The resource UI is refreshed right after the gold is removed, so the shown balance
            // matches the charge.
            GlobalResourceManager.Instance.ui.UpdateVisuals();
            // Only placements reach this method, so in practice the placement sound plays here.
            SoundManager.Instance.PlayEffect(_deleting ? _destructionAudioClip : _placementAudioClip);

            MilestoneManager.Instance.ProcessRoadMilestones();
            
            // New road input, this could merge graph nodes
            MonoSingleton<EventManager>.Instance.CallRoadPlacedEvent();

            TooltipManager.HideAll();
            ClearPreview();
        }

        /// <summary>
        /// Restores a saved road cell with its saved id. The cell is skipped when
        /// CanPlaceGridObject refuses it. Otherwise it is registered in the pathfinding maps at the
        /// terrain height, the GridObject is stored, and the prefab is spawned and attached.
        /// Finally the 3x3 neighbourhood is re-oriented. No gold, sound or events are involved.
        /// </summary>
        public void Load(int gridX, int gridZ, Guid id)
        {
            var worldPosition = gridBuilder.grid.GetWorldPosition(gridX, gridZ);

            // The GridObject is built with the prefab from GetGameModel and receives the spawned
            // copy later through AssignNewInstance.
            var gridObject = new GridBuilder.GridObject(gridBuilder.grid, _roadDefinition.GetGameModel(_modelIndex), gridX, gridZ, _roadDefinition, _modelIndex, id);

            if (!gridBuilder.grid.CanPlaceGridObject(gridX, gridZ, gridObject.GridTypeDefinition))
            {
                return;
            }

            // Unlike HandleRoadCreation, the height here is read from the world data because no
            // position with a y is given.
            var height = WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, gridX, gridZ);
            PathFinderMapUtils.AddRoadToSpaceAndTimeMaps(gridX, gridZ, height, _roadDefinition.TrafficCapacity);

            gridBuilder.grid.SetGridObject(gridX, gridZ, gridObject);
            var gameObject = Instantiate(_roadDefinition.GetGameModel(_modelIndex), worldPosition, Quaternion.identity, GridManager.roadParentCollection);
            gameObject.GetComponentInChildren<MapMarker>()?.Initialize(_roadDefinition);
            
            gridObject.AssignNewInstance(gameObject);
            
            ApplyRoadRotations(gridX, gridZ);
        }

        /// <summary>
        /// Returns the invalid material for a missing cell or any delete preview, and otherwise
        /// chooses by IsValidRoadPosition.
        /// </summary>
        private Material GetMaterialToUse(Vector3Int? position)
        {
            if (position == null || _deleting)
            {
                return _invalidPlacementMaterial;
            }
            
            return  ConnectableStrategyUtils.IsValidRoadPosition(position.Value, _roadDefinition) ? _validPlacementMaterial : _invalidPlacementMaterial;
        }

        /// <summary>
        /// Re-orients every road in the 3x3 block around the cell, including the cell itself,
        /// because a change at one cell alters the neighbour pattern of the eight cells around it.
        /// The height used is read from the terrain for each cell, not taken from the position's y.
        /// </summary>
        private void ApplyRoadRotations(Vector3Int position)
        {
            var (x, _, z) = position.Deconstruct();

            for (var i = x - 1; i <= x + 1; i++)
            {
                for (var j = z - 1; j <= z + 1; j++)
                {
                    var existingObject = gridBuilder.grid.GetGridObjectRoad(i, j);
                    if (existingObject?.Instance == null)
                    {
                        continue;
                    }

                    var height =
                        WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, i, j);

                    RotateRoad(new Vector3Int(i, height, j), existingObject.Instance);
                }
            }
        }

        /// <summary>
        /// Gathers the 3x3 blocks of all cells into a set before rotating, so a road in overlapping
        /// blocks is rotated once. Two adjacent cells cover 12 distinct cells instead of 18. Tuple
        /// compares by value, so each position and GameObject pair is kept once.
        /// </summary>
        private void ApplyRoadRotations(List<Vector3Int> positions)
        {
            HashSet<Tuple<Vector3Int, GameObject>> roadsToRotate = new HashSet<Tuple<Vector3Int, GameObject>>();
            positions.ForEach(position =>
            {
                var (x, _, z) = position.Deconstruct();

                for (var i = x - 1; i <= x + 1; i++)
                {
                    for (var j = z - 1; j <= z + 1; j++)
                    {
                        var existingObject = gridBuilder.grid.GetGridObjectRoad(i, j);
                        if (existingObject?.Instance == null)
                        {
                            continue;
                        }

                        var height =
                            WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, i, j);
                        
                        roadsToRotate.Add(new Tuple<Vector3Int, GameObject>(new Vector3Int(i, height, j), existingObject.Instance));
                    }
                }
            });

            foreach (var (pos, go) in roadsToRotate)
            {
                RotateRoad(pos, go);
            }
        }
        
        /// <summary>
        /// Public coordinate form of the single-cell rotation. Load calls it after restoring a
        /// road.
        /// </summary>
        public void ApplyRoadRotations(int worldX, int worldZ)
        {
            for (var i = worldX - 1; i <= worldX + 1; i++)
            {
                for (var j = worldZ - 1; j <= worldZ + 1; j++)
                {
                    var existingObject = gridBuilder.grid.GetGridObjectRoad(i, j);
                    if (existingObject?.Instance == null)
                    {
                        continue;
                    }

                    var height =
                        WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, i, j);

                    RotateRoad(new Vector3Int(i, height, j), existingObject.Instance);
                }
            }
        }

        /// <summary>
        /// Picks a road's orientation from its neighbour pattern, whether it is on water, and
        /// whether a side neighbour road sits one step higher. The result goes to the
        /// RoadOrientationManager on the object when it has one.
        /// </summary>
        private void RotateRoad(Vector3Int position, GameObject road)
        {
            // Comparing with default uses Unity's overloaded null check, so objects that were
            // destroyed but are still referenced are skipped as well.
            if (road == default)
            {
                return;
            }

            var (x, y, z) = position.Deconstruct();

            var roadNeighbours = CalculateRoadNeighbours(x, z, y);
            // Water is decided from the height value alone.
            var onWater = ConnectableStrategyUtils.IsOnWater(y);
            var onHigherConnectedGround = false;
            
            // is on a ramp only if there are not 4 0000 and on land
            if (!onWater && !roadNeighbours.Substring(5).Contains("0000"))
            {
                onHigherConnectedGround = HasHigherNeighbourRoad(x, z, y);
            }
            
            // A pattern the rotation service does not recognise falls back to a full road at angle
            // 0, with a logged warning.
            var (orientation, angle) = _roadRotationService.ParseRotation(roadNeighbours);
            if (orientation.HasValue)
            {
                road.GetComponent<Rotations.RoadOrientationManager>()?.FixOrientation(orientation.Value, angle, onWater, onHigherConnectedGround);
            }
            else
            {
                Debug.LogWarning("orientation not found, using default placement");
                road.GetComponent<Rotations.RoadOrientationManager>()?.FixOrientation(Rotations.RoadOrientation.FullRoad, 0, onWater, onHigherConnectedGround);
            }
        }

        /// <summary>
        /// Encodes the eight neighbours as a nine-character string of 0s and 1s. Positions 0 to 3
        /// are the diagonals (x−1,z+1), (x−1,z−1), (x+1,z−1), (x+1,z+1). Position 4 is a space.
        /// Positions 5 to 8 are the sides (x−1,z), (x,z−1), (x+1,z), (x,z+1). Example: roads only
        /// at z+1 and x+1 give "0000 0011". RotateRoad reads the side block with Substring(5).
        /// </summary>
        private string CalculateRoadNeighbours(int x, int z, int y)
        {
            var result = new StringBuilder("0000 0000");

            if (IsValidNeighbour(x, z + 1, y))
            {
                // Remove followed by Insert replaces one character in place, so the string stays
                // nine characters long.
                result.Remove(8, 1).Insert(8, "1");
            }
            if (IsValidNeighbour(x + 1, z, y))
            {
                result.Remove(7, 1).Insert(7, "1");
            }
            if (IsValidNeighbour(x, z - 1, y))
            {
                result.Remove(6, 1).Insert(6, "1");
            }
            if (IsValidNeighbour(x - 1, z, y))
            {
                result.Remove(5, 1).Insert(5, "1");
            }
            if (IsValidNeighbour(x + 1, z + 1, y))
            {
                result.Remove(3, 1).Insert(3, "1");
            }
            if (IsValidNeighbour(x + 1, z - 1, y))
            {
                result.Remove(2, 1).Insert(2, "1");
            }
            if (IsValidNeighbour(x - 1, z - 1, y))
            {
                result.Remove(1, 1).Insert(1, "1");
            }
            if (IsValidNeighbour(x - 1, z + 1, y))
            {
                result.Remove(0, 1).Insert(0, "1");
            }

            return result.ToString();
        }

        /// <summary>
        /// Any road instance counts as a connection at any height. A building counts only when the
        /// terrain at its cell equals y and its definition is not decor.
        /// </summary>
        private bool IsValidNeighbour(int x, int z, int y)
        {
            if (
                gridBuilder.grid.GetGridObjectRoad(x, z)?.Instance != null)
            {
                return true;
            }

            var gridObject = gridBuilder.grid.GetGridObjectBuilding(x, z);
            if (gridObject?.Instance != null)
            {
                return y == WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, x, z) && !((IBuildingDefinition)gridObject.GridTypeDefinition).IsDecor;
            }

            return false;
        }
        
        /// <summary>
        /// Returns true when one of the four side cells holds a road on terrain exactly one unit
        /// above y. Example: with y = 3, a road at (x, z+1) on height 4 gives true, while heights 5
        /// or 3 do not. Diagonal cells are never checked.
        /// </summary>
        private bool HasHigherNeighbourRoad(int x, int z, int y)
        {
            var zNHeight = WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, x, z + 1);
            if (gridBuilder.grid.GetGridObjectRoad(x, z + 1)?.Instance != null && zNHeight == y + 1)
            {
                return true;
            }

            var xNHeight = WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, x + 1, z);
            if (gridBuilder.grid.GetGridObjectRoad(x + 1, z)?.Instance != null && xNHeight == y + 1)
            {
                return true;
            }
            
            var zMHeight = WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, x, z - 1);
            if (gridBuilder.grid.GetGridObjectRoad(x, z - 1)?.Instance != null && zMHeight == y + 1)
            {
                return true;
            }
            
            var xMHeight = WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, x - 1, z);
            if (gridBuilder.grid.GetGridObjectRoad(x - 1, z)?.Instance != null && xMHeight == y + 1)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Result of parsing one input event. At most one flag is true, and only on the primary
        /// button-down, so every other event reads as an update of the current drag.
        /// </summary>
        private class RoadInputs
        {
            public bool LineRoad { get; }
            public bool FreeRoad { get; }
            public bool RectangleRoad { get; }
            
            private RoadInputs(bool lineRoad, bool freeRoad, bool rectangleRoad)
            {
                LineRoad = lineRoad;
                FreeRoad = freeRoad;
                RectangleRoad = rectangleRoad;
            }
            
            /// <summary>
            /// Checks run in order, so holding Repeat wins over holding MultiSelect when both are
            /// held. Any other button-down starts a line, and events that are not a primary
            /// button-down return all false.
            /// </summary>
            public static RoadInputs ParseInputArgs(InputActionEventArgs eventArgs)
            {
                // hold the repeat key to drag road
                if (eventArgs.MatchesButtonDown(InputAction.InteractPrimary) && eventArgs.MatchesButton(InputAction.Repeat))
                {
                    return StartingFreeRoad();
                }
                
                // hold the multi-select key to make a rectangular path
                if (eventArgs.MatchesButtonDown(InputAction.InteractPrimary) && eventArgs.MatchesButton(InputAction.MultiSelect))
                {
                    return StartingRectangleRoad();
                }
                
                // only the initial click starts a road placement
                if (!eventArgs.MatchesButtonDown(InputAction.InteractPrimary))
                {
                    return NotStartingRoad();
                }

                return StartingLineRoad();
            }

            private static RoadInputs StartingLineRoad()
            {
                return new RoadInputs(true, false, false);
            }
            
            private static RoadInputs StartingFreeRoad()
            {
                return new RoadInputs(false, true, false);
            }
            
            private static RoadInputs StartingRectangleRoad()
            {
                return new RoadInputs(false, false, true);
            }
            
            private static RoadInputs NotStartingRoad()
            {
                return new RoadInputs(false, false, false);
            }
        }
    }
}
