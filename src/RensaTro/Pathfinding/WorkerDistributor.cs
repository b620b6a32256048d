/*
 * Runs the pick-a-building-on-the-map step of route editing. SelectBuildingOnMap, called with a
 * route selection window, hides the UI and shrinks every open window, then switches the game to
 * SELECTING_BUILDING. In that state, a primary click picks the building under the mouse, and a
 * secondary or menu press cancels by reusing the building first passed in. Either way,
 * SelectBuilding hands the result to the stored route entry, grows the windows back and returns
 * the game to IN_MENU.
 */
using System.Collections.Generic;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using RensaTro.Utils;
using UnityEngine;

namespace RensaTro.Pathfinding
{
    public class WorkerDistributor : MonoSingleton<WorkerDistributor>
    {
        private GridBuilder _gridBuilder;
        private List<GameObject> _allWindows;
        private GameObject _routeWindow;
        private BaseBuilding _lastSelectedBuilding;

        private NewRoutSelectionEntry _routeEntry;
        /// <summary>
        /// The worker and transform that the worker panel was following when picking began,
        /// reopened once picking ends.
        /// </summary>
        private (WorkerController, Transform) _currentlyFollowing;
        
        /// <summary>
        /// True while a window tween runs; cancel input is ignored meanwhile so a reverse tween
        /// does not start mid-animation.
        /// </summary>
        private bool _transitioning;

        private void Start()
        {
            EventManager.Instance.InputAction += OnInputAction;
        }

        private void OnDestroy()
        {
            EventManager.Instance.InputAction -= OnInputAction;
        }

        private void OnInputAction(object sender, Events.InputActionEventArgs eventArgs)
        {
            // Input is handled only while picking; in every other state this listener ignores the
            // action.
            if (StateManager.Instance().CurrentState != GameState.SELECTING_BUILDING) return;
            if (eventArgs.MatchesButtonDown(InputAction.InteractPrimary))
                HandleInput();
            if (eventArgs.MatchesButtonDown(InputAction.InteractSecondary) && !_transitioning)
                HandleCancel();
            if (eventArgs.MatchesButtonDown(InputAction.Menu) && !_transitioning)
                HandleCancel();
        }

        private void HandleInput()
        {
            if (_gridBuilder == null) _gridBuilder = GridManager.GridBuilder;
            var mousePosition = MouseAccessor.Get().GetMouseWorldPosition_Instance(true);
            _gridBuilder.grid.GetXZ(mousePosition, out int x, out int z);
            var gridObject = _gridBuilder.grid.GetGridObjectBuilding(x, z);

            if (gridObject is null) return;
            if (!gridObject.Instance) return;
            // The route window is deactivated only when its shrink tween completes, so clicks are
            // ignored until hiding finishes.
            if (_routeWindow.activeInHierarchy) return;

            // Decor cannot be picked: the user gets a warning toast and picking mode stays active.
            if (gridObject.Instance.GetComponent<BaseBuilding>() is DecorBuilding)
            {
                ToastManager.Instance.ShowToast(ToastType.WARNING, "lbl_game_no_valid_building".Translate(), 10f);
                return;
            }

            var baseBuilding = gridObject.Instance.GetComponent<BaseBuilding>();
            if (baseBuilding == null) return;
            
            SelectBuilding(baseBuilding);
        }
        
        private void HandleCancel()
        {
            // Cancel sends the building given to SelectBuildingOnMap back through the same path as
            // a pick.
            SelectBuilding(_lastSelectedBuilding);
        }

        private void SelectBuilding(BaseBuilding baseBuilding)
        {
            var (item1, item2) = _currentlyFollowing;
            if (item1 != null || item2 != null)
            {
                WorkerAttributeUI.Instance.OpenUI(_currentlyFollowing.Item1, _currentlyFollowing.Item2);
            }
            
            UIManager.Instance.ShowAll();

            // A null building, such as a cancel when none was stored, ends picking mode without
            // changing the entry.
            if (baseBuilding != null) _routeEntry.SelectBuilding(baseBuilding, false);

            // Each hidden window is reactivated before it scales back to full size. The completion
            // callbacks switch the state and clear the entry and window, so both stay set until a
            // tween finishes.
            _transitioning = true;
            WindowManager.Instance.GetOpenWindows().ForEach(hiddenWindow =>
            {
                hiddenWindow.SetActive(true);
                LeanTween.scale(hiddenWindow, new Vector3(1, 1, 1), 0.3f).setEase(LeanTweenType.easeInOutQuad).setIgnoreTimeScale(true).setOnComplete(_ =>
                {
                    StateManager.Instance().ChangeGameState(GameState.IN_MENU);

                    _routeEntry = null;
                    _routeWindow = null;

                    _transitioning = false;
                });
            });
        }

        public void SelectBuildingOnMap(GameObject window, BaseBuilding building)
        {
            _currentlyFollowing = WorkerAttributeUI.Instance.CurrentlyFollowing;
            UIManager.Instance.HideAll();
            WorkerAttributeUI.Instance.CloseUI(true);
            // The state switches before the windows shrink, so OnInputAction accepts picks at
            // once, while HandleInput still waits for the route window to hide.
            StateManager.Instance().ChangeGameState(GameState.SELECTING_BUILDING);

            _lastSelectedBuilding = building;
            _routeWindow = window.GetComponentInParent<NewRouteWindow>().gameObject;

            _transitioning = true;
            WindowManager.Instance.GetOpenWindows().ForEach(openWindow =>
            {
                LeanTween.scale(openWindow, new Vector3(0, 0, 0), 0.3f).setEase(LeanTweenType.easeInOutQuad).setIgnoreTimeScale(true).setOnComplete(_ =>
                { 
                    _transitioning = false;
                    openWindow.SetActive(false);
                });
            });
            
            // The window passed in carries the NewRoutSelectionEntry that receives the pick.
            _routeEntry = window.GetComponent<NewRoutSelectionEntry>();
        }
    }
}
