/*
 * One row of a route list. Initialize shows the route's name, worker count and estimated time and
 * wires the edit and delete buttons, UpdateVisuals refreshes only the texts, and CleanUp drops the
 * button handlers. Deleting removes the route from WorkerManager and from the paused set, then
 * raises ItemDeleted for the owning list.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace RensaTro
{
    public class RouteSummary : MonoBehaviour
    {
        public event EventHandler<Route> ItemDeleted;

        [SerializeField] private GameObject newRouteWindowPrefab;

        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private TMP_Text _workersAssignedText;
        [SerializeField] private TMP_Text _estimatedTimeText;

        /// <summary>
        /// When false, the delete button is hidden instead of wired.
        /// </summary>
        [SerializeField] private bool includeDelete = true;
        [SerializeField] private Button _editRouteButton;
        [SerializeField] public Button _deleteRouteButton;

        private Route _route;

        public void Initialize(Route route, Guid buildingId)
        {
            _route = route;

            _nameText.SetText(route.Name);
            _workersAssignedText.SetText(route.AssignedWorkers.ToString());
            _estimatedTimeText.SetText(route.EstimatedTime.ToString());

            // Listeners are cleared first so that calling Initialize again does not stack
            // handlers.
            _editRouteButton.onClick.RemoveAllListeners();
            _editRouteButton.onClick.AddListener(() =>
            {
                // The edit window is set up with the route captured here, not with a route passed
                // later to UpdateVisuals.
                MonoSingleton<WindowManager>.Instance.SpawnWindow(null, newRouteWindowPrefab, windowObj =>
                {
                    windowObj.GetComponent<NewRouteWindow>().InitializeWithRoute(route);
                });
            });

            if (includeDelete)
            {
                _deleteRouteButton.onClick.RemoveAllListeners();
                _deleteRouteButton.onClick.AddListener(() =>
                {
                    MonoSingleton<WorkerManager>.Instance.DeleteRoute(route);
                    MonoSingleton<RouteManager>.Instance.DeletePausedRoute(route);
                    // Disabling the Button component stops further clicks on this row.
                    _deleteRouteButton.enabled = false;
                    
                    ItemDeleted?.Invoke(this, _route);
                });
            }
            else
            {
                _deleteRouteButton.gameObject.SetActive(false);
            }
        }

        public void UpdateVisuals(Route route, Guid buildingId)
        {
            // The buttons keep the handlers set in Initialize.
            _route = route;

            _nameText.SetText(route.Name);
            _workersAssignedText.SetText(route.AssignedWorkers.ToString());
            _estimatedTimeText.SetText(route.EstimatedTime.ToString());
        }

        public void CleanUp()
        {
            _editRouteButton.onClick.RemoveAllListeners();
            _deleteRouteButton.onClick.RemoveAllListeners();
        }
    }
}
