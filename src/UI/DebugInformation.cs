/*
 * Debug overlay with three parts: a label that follows the mouse and shows its grid cell and
 * height, panels showing pathfinding state and the first five units, and a button that pushes a
 * fixed batch of resources into the harbor's input buffer. Start hides labels according to the
 * flags and wires the button. Update re-finds the GridBuilder while it is missing and then
 * refreshes each overlay every frame. The flags are checked again every frame. Turning a flag off
 * at runtime stops updates, but turning it on does not re-enable a label that Start already hid.
 */
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using RensaTro.Items;
using RensaTro.Utils;
using Pathfinding.CooperativePathfinding;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class DebugInformation : MonoBehaviour
    {
        [Header("Mouse Information")]
        public bool showMousePosition = false;
        /// <summary>
        /// Each frame this is moved to the screen mouse position plus _mouseLabelOffset.
        /// </summary>
        public TMP_Text mousePositionLabel;

        [Header("Pathfinding Information")]
        public bool showPathfindingInformation = false;
        public TMP_Text pathfindingInformationLabel;
        /// <summary>
        /// These show the first five units from UnitController in list order. A label with no
        /// matching unit gets empty text.
        /// </summary>
        public TMP_Text workerInformationLabel1;
        public TMP_Text workerInformationLabel2;
        public TMP_Text workerInformationLabel3;
        public TMP_Text workerInformationLabel4;
        public TMP_Text workerInformationLabel5;

        [Header("Buttons")]
        public bool showButtons = false;
        /// <summary>
        /// SetActive is applied from showButtons every frame, so this flag, unlike the others,
        /// takes effect at runtime.
        /// </summary>
        public Button addItemsToHarbor;

        // private references

        private GridBuilder _gridBuilder;

        // private

        private readonly Vector3 _mouseLabelOffset = new(x: 100f, y: -50f, z: 0f);

        /// <summary>
        /// Needs an object tagged "GridBuilder" to exist when Start runs, because GetComponent is
        /// called on the result of the lookup.
        /// </summary>
        private void Start()
        {
            _gridBuilder = GameObject.FindGameObjectWithTag("GridBuilder").GetComponent<GridBuilder>();

            // Debug Mouse Position
            if (!showMousePosition)
            {
                mousePositionLabel.enabled = false;
            }

            // Debug Pathfinding
            if (!showPathfindingInformation)
            {
                pathfindingInformationLabel.enabled = false;
            }

            // Debug Worker Pathfinding
            if (!showPathfindingInformation)
            {
                // All five worker labels are controlled by showPathfindingInformation, not by
                // separate flags.
                workerInformationLabel1.enabled = false;
            }

            if (!showPathfindingInformation)
            {
                workerInformationLabel2.enabled = false;
            }

            if (!showPathfindingInformation)
            {
                workerInformationLabel3.enabled = false;
            }

            if (!showPathfindingInformation)
            {
                workerInformationLabel4.enabled = false;
            }

            if (!showPathfindingInformation)
            {
                workerInformationLabel5.enabled = false;
            }

            // OnDestroy removes this listener again.
            addItemsToHarbor.onClick.AddListener(AddItemsToHarbor);
        }

        /// <summary>
        /// Builds two ResourceRequirement entries: the specific item Coal paired with 5, and an Oak
        /// Log paired with 12. Both are then added to the harbor's input buffer.
        /// </summary>
        private void AddItemsToHarbor()
        {
            var items = new List<ResourceRequirement>
            {
                new (
                    new ResourceBase(
                        new List<long>(),
                        (long) ItemType.None,
                        (long) SpecificItemType.Coal,
                        true,
                        6,
                        difficultyToCreate: ModCore.DifficultyToCreate.ULTRA,
                        rarityTierForSpecificItem: ModCore.RarityTier.SACRED), 5),
                new (
                    new ResourceBase(
                        new List<long> { (long) MaterialItemType.Oak },
                        (long) ItemType.Log,
                        (long) SpecificItemType.None,
                        false,
                        0,
                        difficultyToCreate: ModCore.DifficultyToCreate.ULTRA,
                        rarityTierForSpecificItem: ModCore.RarityTier.SACRED), 12)
            };

            // Nothing is added when GridManager has no harbor.
            if (GridManager.Instance.Harbor != null)
            {
                GridManager.Instance.Harbor.GetInputBuffer().AddResources(items);
            }
        }

        /// <summary>
        /// The tag lookup is retried while the reference compares equal to null, which includes a
        /// destroyed GridBuilder. The three handlers share no state.
        /// </summary>
        private void Update()
        {
            if (_gridBuilder == null)
            {
                _gridBuilder = GameObject.FindGameObjectWithTag("GridBuilder").GetComponent<GridBuilder>();
            }
            HandleMousePositionDebug();
            HandlePathfindingInformationDebug();
            HandleButtonVisibility();
        }

        private void HandleButtonVisibility()
        {
            addItemsToHarbor.gameObject.SetActive(showButtons);
        }

        private void HandleMousePositionDebug()
        {
            // Returns early until the GridBuilder has a grid, because GetXZ needs it.
            if (!showMousePosition || _gridBuilder.grid == null)
                return;

            var mousePosition = MouseAccessor.Get().GetMouseWorldPosition_Instance(true);
            var controlsMousePos = ControlsManager.Instance.GetMousePosition();
            // Converts the world point to integer cell coordinates. The height is then read for
            // that cell.
            _gridBuilder.grid.GetXZ(mousePosition, out int x, out int z);
            float height = Mouse3D.getHeight(x, z);
            // The label is placed at the screen mouse position shifted by (100, -50). For example,
            // a mouse at (400, 300) puts the label at (500, 250).
            mousePositionLabel.transform.position = new Vector3(controlsMousePos.x, controlsMousePos.y) + _mouseLabelOffset;
            // Text has the form "[x|z|height]", such as "[12|7|0.5]".
            mousePositionLabel.SetText($"[{x}|{z}|{height}]");
        }

        private void HandlePathfindingInformationDebug()
        {
            // This check only guarantees at least one unit, so the labels for units 1 to 4 are
            // cleared when those units do not exist.
            if (!showPathfindingInformation ||
                SpaceTimeMap.Instance == null ||
                UnitController.Instance.GetUnits().Count == 0)
                return;

            pathfindingInformationLabel.SetText(MarkupPathfindingInformation());
            workerInformationLabel1.SetText(MarkupWorkerInformation(UnitController.Instance.GetUnits()[0]));
            // Each label checks the unit count before indexing. With 3 units, labels 4 and 5 get
            // empty text.
            workerInformationLabel2.SetText(UnitController.Instance.GetUnits().Count > 1 ? MarkupWorkerInformation(UnitController.Instance.GetUnits()[1]) : string.Empty);
            workerInformationLabel3.SetText(UnitController.Instance.GetUnits().Count > 2 ? MarkupWorkerInformation(UnitController.Instance.GetUnits()[2]) : string.Empty);
            workerInformationLabel4.SetText(UnitController.Instance.GetUnits().Count > 3 ? MarkupWorkerInformation(UnitController.Instance.GetUnits()[3]) : string.Empty);
            workerInformationLabel5.SetText(UnitController.Instance.GetUnits().Count > 4 ? MarkupWorkerInformation(UnitController.Instance.GetUnits()[4]) : string.Empty);
        }
        /// <summary>
        /// The caller has already checked that SpaceTimeMap.Instance is not null.
        /// </summary>
        private string MarkupPathfindingInformation()
        {
            return $"Pathfinding:\n" +
                $"- Time Step = {SpaceTimeMap.Instance.GetCurrentTimeStep()}\n" +
                $"- World Size = {SpaceTimeMap.Instance.worldSize}\n" +
                $"- Road Count = {SpaceTimeMap.Instance.AmountOfRoads}\n";
        }

        private string MarkupWorkerInformation(Unit unit)
        {

            // Substring(0, 8) requires the id's text to be at least 8 characters long.
            return $"ID: {unit.id.ToString().Substring(0, 8)}\n" +
                "==========\n" +
                $"PathCount: {unit.path.Count}\n" +
                $"Pos: {unit.position}\n" +
                $"PosBuild: {unit.positionBuilding}\n" +
                $"Des: {unit.destination}\n" +
                $"DesBuild: {unit.destinationBuilding}\n" +
                "==========\n" +
                $"AskingToMove: {unit.isAskingToMove}\n" +
                $"DidPathfinding: {unit.havePerformedPathFinding}\n" +
                $"FailedFindRoute: {unit.didFailToFindARouteToTarget}\n" +
                $"HaveMoved: {unit.haveMoved}\n" +
                $"WaitingAtBuilding: {unit.waitingAtBuilding}\n" +
                $"OffCourse: {unit.offCourseCount}\n";
        }

        private void OnDestroy()
        {
            // This removes every listener on the button, including any added elsewhere, not only
            // AddItemsToHarbor.
            addItemsToHarbor.onClick.RemoveAllListeners();
        }
    }
}
