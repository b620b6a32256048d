/*
 * Lets the player pick up a placed building, carry it over the grid, rotate it and drop it on a
 * new spot for a gold fee, or cancel and put it back. The constructor records the building's
 * original transform, facing and grid start, tints nothing yet, disables its collider, switches
 * the game state and leaves a tinted copy at the old spot. Each Update moves and tints the
 * building at the cursor cell, then prices the move, both only reacting when the snapped cell
 * changes. Placing empties the old cells, writes the building into the new ones and refreshes road
 * rotations around both. Both place and cancel end in ClearPreview, which restores materials,
 * collider, cursor flag and removes the copy.
 */
using RensaTro.Audio;
using RensaTro.Buildings;
using RensaTro.Enums;
using Events;
using RensaTro.UI.Tooltip;
using ModCore;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using static RensaTro.GridMap.Scripts.GridBuilder;

namespace RensaTro.GridMap.Scripts.GridStrategies
{
    public class MoveBuildingStrategy : GridStrategyBase
    {
        /// <summary>
        /// One material array per child MeshRenderer, in the order GetComponentsInChildren returned
        /// them; ClearPreview restores them by that same index.
        /// </summary>
        private readonly System.Collections.Generic.IList<Material[]> _originalMaterials;
        private readonly Vector3 _originalPosition;
        private readonly Facing _originalFacing;
        private readonly int _originalStartX;
        private readonly int _originalStartZ;

        private readonly Material _validPlacementMaterial;
        private readonly Material _invalidPlacementMaterial;
        private readonly Material _previousPlacementMaterial;

        private readonly GridObject _gridObject;
        /// <summary>
        /// Null when the grid object's definition is not a BuildingDefinition, in which case
        /// HandleCancel does nothing.
        /// </summary>
        private readonly IBuildingDefinition _buildingDefinition;
        
        private readonly int _modelIndex;
        private Facing _facing;
        /// <summary>
        /// Once set, nothing here clears it, so after any rotation the preview is redrawn every
        /// frame instead of only on cell changes.
        /// </summary>
        private bool _rotated = false;
        /// <summary>
        /// Shared by DrawBuildingPreview and HandleMovementCost to detect a change of snapped cell;
        /// only HandleMovementCost updates it.
        /// </summary>
        private Vector3 lastPosition = Vector3.zero;
        private GameObject _previousPlacementPreview;
        private AudioClip placementAudioClip;
        /// <summary>
        /// Set by HandleMovementCost each time the cell changes and charged by HandlePlaceBuilding.
        /// </summary>
        private int _cost = 0;

        public MoveBuildingStrategy(GridBuilder gridBuilder, GridObject building) : base(gridBuilder) {
            _gridObject = building;
            _buildingDefinition = building.GridTypeDefinition as BuildingDefinition;
            _modelIndex = building.ModelIndex;

            _originalPosition = building.Instance.transform.position;
            _originalFacing = building.Facing;
            _originalStartX = building.StartX;
            _originalStartZ = building.StartZ;
            _facing = building.Facing;
            _rotated = building.Facing != 0;

            // Assets are loaded synchronously, so construction blocks until all four are
            // available.
            _validPlacementMaterial = Addressables.LoadAssetAsync<Material>("Materials/ValidPlacement").WaitForCompletion();
            _invalidPlacementMaterial = Addressables.LoadAssetAsync<Material>("Materials/InvalidPlacement").WaitForCompletion();
            _previousPlacementMaterial = Addressables.LoadAssetAsync<Material>("Materials/PreviousPlacement").WaitForCompletion();
            placementAudioClip = Addressables.LoadAssetAsync<AudioClip>("Audio/SFX/Workstations/place_building").WaitForCompletion();

            // Captured before any tint is applied, so these are the building's real materials.
            _originalMaterials = _gridObject.Instance.GetComponentsInChildren<MeshRenderer>().Select(c => c.materials).ToList();
            building.Instance.GetComponentInChildren<BoxCollider>().enabled = false;

            StateManager.Instance().ChangeGameState(GameState.MOVING_BUILDING);
            
            CursorManager.Instance.MovingBuilding = true;
            CreatePreviousPlacementPreview();
        }

        public override void OnInputAction(object sender, InputActionEventArgs eventArgs) {
            if (eventArgs.MatchesButtonDown(InputAction.Rotate)) {
                HandleRotation();
            }

            if (eventArgs.MatchesButtonDown(InputAction.InteractPrimary)) {
                HandlePlaceBuilding();
            }

            // Cancels on a secondary press without Alternative held, or on any Menu press.
            if ((eventArgs.MatchesButtonDown(InputAction.InteractSecondary) && !eventArgs.MatchesButton(InputAction.Alternative)) || eventArgs.MatchesButtonDown(InputAction.Menu)) {
                HandleCancel();
            }
        }

        public override void Update() {
            // Must run before HandleMovementCost: that method overwrites lastPosition, and if it
            // ran first the preview would see an unchanged cell and never move unless rotated.
            DrawBuildingPreview();
            HandleMovementCost();
        }

        /// <summary>
        /// Does not touch the transform; HandleCancel resets position and rotation before calling
        /// this, and placement leaves the building where the tween put it.
        /// </summary>
        public override void ClearPreview() {
            gridBuilder.ClearSelectedModelType();
            _gridObject.Instance.GetComponentInChildren<BoxCollider>().enabled = true;

            foreach (var (meshRenderer, i) in _gridObject.Instance.GetComponentsInChildren<MeshRenderer>().Select((m, i) => (m, i))) {
                meshRenderer.materials = _originalMaterials[i];
            }

            CursorManager.Instance.MovingBuilding = false;
            ClearPreviousPlacementPreview();
            TooltipManager.HideAll();
        }

        private void HandleCancel() {
            if (_buildingDefinition == null)
                return;

            // Stops any in-flight move or rotate tween so it cannot overwrite the restored
            // transform afterwards.
            LeanTween.cancel(_gridObject.Instance);

            var originalRotation = Quaternion.Euler(_originalFacing.ToBuildingRotationVector3());
            // Restores the grid coordinates recorded when the move started.
            _gridObject.Transform(_originalStartX, _originalStartZ);
            _gridObject.Instance.transform.position = _originalPosition;
            _gridObject.Instance.transform.rotation = originalRotation;

            ClearPreview();
            gridBuilder.ClearSelectedModelType();
        }

        private void HandleRotation() {
            _facing = _facing.Rotate();
            _rotated = true;
        }

        private void DrawBuildingPreview() {
            var gridPosition = GetGridPosition();
            var worldPosition = gridBuilder.grid.GetWorldPosition(gridPosition.x, gridPosition.z);

            // Opposite corner of the footprint; with cells one world unit apart, a 2-by-3
            // definition gives width 2 and height 3 in world units.
            var originalPositionWorldPosition = gridBuilder.grid.GetWorldPosition(gridPosition.x + _buildingDefinition.Width, gridPosition.z + _buildingDefinition.Height);
            var width = Math.Abs(worldPosition.x - originalPositionWorldPosition.x);
            var height = Math.Abs(worldPosition.z - originalPositionWorldPosition.z);

            if (!_rotated && lastPosition == worldPosition) {
                return;
            }

            (var targetPositionX, var targetPositionZ) = _facing.CalculateBuildingPosition(height, width, worldPosition.x, worldPosition.z);

            // Cells below sea height are drawn at a fixed height instead of their own.
            var render_height = worldPosition.y < global::WorldDataHelper.seaHeight ? 1.51f : worldPosition.y;
            var targetPosition = new Vector3(targetPositionX, render_height, targetPositionZ);
            
            // When the facing's integer value is a multiple of 20 the definition's width and
            // height are used as is, otherwise they are swapped.
            bool validPlacement = IsBuildingPlacementValid(
                gridObjectId: _gridObject.Id, worldPosition: worldPosition, 
                gridX: gridPosition.x, gridZ: gridPosition.z,
                objectWidth: ((int)_facing % 20 == 0 ? _buildingDefinition.Width : _buildingDefinition.Height),
                objectHeight: ((int)_facing % 20 == 0 ? _buildingDefinition.Height : _buildingDefinition.Width),
                gridObjectType: _buildingDefinition);

            foreach (var meshRenderer in _gridObject.Instance.GetComponentsInChildren<MeshRenderer>()) {
                // One tint per material slot, so every submesh shows green or red.
                var material = meshRenderer.sharedMaterials.Length;
                meshRenderer.materials = Enumerable.Repeat(validPlacement ? _validPlacementMaterial : _invalidPlacementMaterial, material).ToArray();
            }

            if (_rotated) {
                // Both tweens ignore time scale, so the preview keeps moving while the game is
                // paused.
                LeanTween.rotate(_gridObject.Instance, _facing.ToBuildingRotationVector3(), gridBuilder.TweenTime).setIgnoreTimeScale(true);
                LeanTween.move(_gridObject.Instance, targetPosition, gridBuilder.TweenTime).setIgnoreTimeScale(true);
                return;
            }

            LeanTween.move(_gridObject.Instance, targetPosition, gridBuilder.TweenTime).setIgnoreTimeScale(true);
        }

        private void HandleMovementCost() {
            var gridPosition = GetGridPosition();
            var worldPosition = gridBuilder.grid.GetWorldPosition(gridPosition.x, gridPosition.z);

            if(lastPosition == worldPosition) {
                return;
            }

            lastPosition = worldPosition;
            // Cost grows with footprint area and distance. Example: a 2x2 building moved 9 units
            // gives sqrt(4)*sqrt(9)/40 = 0.15, so 15 gold for a GoldCost of 100; the share is
            // capped at 0.9 and floored.
            int sqm = _buildingDefinition.Height * _buildingDefinition.Width;
            float distance = Vector3.Distance(worldPosition, _originalPosition);

            // Only an exact match between the cell's world position and the building's original
            // position counts as no move.
            if(distance == 0) {
                _cost = 0;
                TooltipManager.HideAll();
                return;
            }

            double cost_percentage = Math.Min((Math.Sqrt(sqm) * Math.Sqrt(distance)) / 40, 0.9f); 
            _cost = (int)Math.Floor(cost_percentage * _buildingDefinition.GoldCost);

            TooltipManager.ShowTooltipText($"<sprite=0>{_cost}", "");
        }

        private void HandlePlaceBuilding() {
            // Clicks landing on UI never place the building.
            if (ControlsManager.IsMouseOverUI()) {
                return;
            }

            var gridPosition = GetGridPosition();
            var worldPosition = gridBuilder.grid.GetWorldPosition(gridPosition.x, gridPosition.z);

            (int width, int height) = GetWidthAndHeightForCurrentFacing();

            bool validPlacement = IsBuildingPlacementValid(
                gridObjectId: _gridObject.Id, worldPosition: worldPosition,
                gridX: gridPosition.x, gridZ: gridPosition.z,
                objectWidth: width,
                objectHeight: height,
                gridObjectType: _gridObject.GridTypeDefinition);

            if (!validPlacement) {
                return;
            }

            // A zero-cost move skips the gold check entirely.
            if (_cost != 0 && !GoldHelper.HasEnoughGold(_cost)) {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_notenoughgoldforbuilding"), 10f);
                return;
            }

            var roadStrategy = new RoadStrategy(gridBuilder, null, 0);

            // using old x,z to update road rotations as well
            // reuse and prefill road strategy
            for (var x = _gridObject.StartX; x < _gridObject.StartX + _gridObject.Width; x++)
            {
                for (var z = _gridObject.StartZ; z < _gridObject.StartZ + _gridObject.Height; z++)
                {
                    // Each old cell gets its own empty 1x1 placeholder; this must precede
                    // Transform because the loop bounds read the object's old start and size.
                    gridBuilder.grid.SetGridObjectBuilding(x, z,
                        new GridObject(gridBuilder.grid, x, z, null, 0, Facing.NorthWest0, 1, 1));
                    roadStrategy.ApplyRoadRotations(x, z);
                }
            }

            // update to new position (including rotation on z, x axis)
            _gridObject.Transform(gridPosition.x, gridPosition.z);
            // Facing is applied after Transform so Width and Height below describe the rotated
            // footprint.
            _gridObject.SetFacing(_facing);
            var building = _gridObject.Instance.GetComponent<BaseBuilding>();

            // IMPORTANT TO UPDATE X/Z for rotation calculation!
            building.Facing = _facing;
            building.GridX = gridPosition.x;
            building.GridZ = gridPosition.z;

            // Every new cell references the same grid object; where old and new footprints
            // overlap, the cells just emptied are overwritten here.
            for (var x = _gridObject.StartX; x < _gridObject.StartX + _gridObject.Width; x++)
            {
                for (var z = _gridObject.StartZ; z < _gridObject.StartZ + _gridObject.Height; z++)
                {
                    gridBuilder.grid.SetGridObjectBuilding(x, z, _gridObject);
                    roadStrategy.ApplyRoadRotations(x, z);
                }
            }

            roadStrategy.CleanUp();
            // Runs even when the cost is zero.
            GoldHelper.RemoveGold(_cost);

            ClearPreview();

            SoundManager.Instance.PlayEffect(placementAudioClip);
            // Listeners are told after materials, collider and the old-spot copy are restored.
            EventManager.Instance.CallBuildingMovedEvent(_gridObject);
        }

        // Custom placement check for moving (excluding the moved object itself)
        private bool IsBuildingPlacementValid(Guid gridObjectId, Vector3 worldPosition, int gridX, int gridZ, int objectWidth, int objectHeight, IGridTypeDefinition gridObjectType)
        {
            // Anything whose anchor cell lies below sea height is rejected.
            if (worldPosition.y < global::WorldDataHelper.seaHeight) {
                return false;
            }

            for (var x = gridX; x < gridX + objectWidth; x++)
            {
                for (var z = gridZ; z < gridZ + objectHeight; z++)
                {
                    var gridObject = gridBuilder.grid.GetGridObject(x, z);
                    // A missing cell rejects the spot; cells the moved building already occupies
                    // pass without CanPlaceGridObject, so it can shift onto part of its own
                    // footprint.
                    if (gridObject == null || 
                        (gridObject.Id != gridObjectId && !gridBuilder.grid.CanPlaceGridObject(x, z, gridObjectType)))
                        return false;

                    // Every covered cell must be within 0.1 of the anchor cell's height, so the
                    // ground under the footprint must be flat.
                    if(Math.Abs(gridBuilder.grid.GetWorldPosition(x, z).y - worldPosition.y) > 0.1f) {
                        return false;
                    }
                }
            }

            return true;
        }

        // Temporarily sets the grid object facing to get correct width/height for snapping, then restores
        private (int width, int height) GetWidthAndHeightForCurrentFacing()
        {
            var originalFacing = _gridObject.Facing;
            _gridObject.SetFacing(_facing);
            var width = _gridObject.Width;
            var height = _gridObject.Height;
            // Restoring matters because HandlePlaceBuilding still clears the old footprint from
            // the object's current facing, start and size after this call.
            _gridObject.SetFacing(originalFacing);
            return (width, height);
        }

        private void CreatePreviousPlacementPreview()
        {
            var originalRotation = Quaternion.Euler(_originalFacing.ToBuildingRotationVector3());
            // The copy marks where the building came from and uses its own model instance, so the
            // moved building's materials are unaffected.
            _previousPlacementPreview = Instantiate(_buildingDefinition.GetGameModel(_modelIndex), _originalPosition, originalRotation);
            _previousPlacementPreview.name = _buildingDefinition.Name + " (Previous Place)";
            foreach (var meshRenderer in _previousPlacementPreview.GetComponentsInChildren<MeshRenderer>())
            {
                var materialCount = meshRenderer.sharedMaterials.Length;
                meshRenderer.materials = Enumerable.Repeat(_previousPlacementMaterial, materialCount).ToArray();
            }

            var building = _previousPlacementPreview.GetComponent<BaseBuilding>();
            // Unity's bool conversion skips models without a BaseBuilding; night lights are turned
            // off on the copy only.
            if(building){
                building.NightLights.ForEach(x => x.SetActive(false));
            }
        }

        private void ClearPreviousPlacementPreview()
        {
            // Called from ClearPreview, so both placing and cancelling remove the copy.
            GameObject.Destroy(_previousPlacementPreview);
        }
    }
}
