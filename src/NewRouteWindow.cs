using RensaTro;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using Pathfinding.CooperativePathfinding;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewRouteWindow : MonoBehaviour
{
    [SerializeField] private GameObject newRouteWindowPrefab;
    [SerializeField] public TMP_Text title;
    [SerializeField] public GameObject routeSelectionContent;
    [SerializeField] public GameObject routeSelectionPrefab;
    [SerializeField] private Button addRouteButton;
    [SerializeField] private Transform addRouteTransform;
    [SerializeField] public TMP_InputField routeName;
    [SerializeField] public TMP_Text estimatedTimeText;
    [SerializeField] public Button finishButton;
    [SerializeField] public Button duplicateButton;
    [SerializeField] public Button deleteButton;
    [SerializeField] private QuantitySelector workerQuantitySelector;
    [SerializeField] private QuantitySelector runsQuantitySelector;
    [SerializeField] private Toggle voidItemToggle;
    [SerializeField] private Toggle sellItemToggle;
    [SerializeField] private Toggle pausedToggle;

    /// <summary>
    /// Parent of the sell toggle; UpdateSellItemToggle shows it only while some step is a
    /// marketplace.
    /// </summary>
    [SerializeField] private GameObject sellItemToggleWrapper;

    private readonly List<NewRoutSelectionEntry> _routeSelectionEntries = new List<NewRoutSelectionEntry>();
    private GridBuilder _builder;
    /// <summary>
    /// While true, the name field is rebuilt from the step buildings; the first value change of the
    /// field, such as the user typing, turns this off for good.
    /// </summary>
    private bool _shouldUpdateName = true;
    private GameObject _window;
    private List<BaseBuilding> _buildingsToSelect;
    /// <summary>
    /// Starts true so SelectBuilding does nothing while InitializeWithRoute spawns entries in bulk;
    /// the entries are linked explicitly once all of them exist.
    /// </summary>
    private bool _initializing = true;
    /// <summary>
    /// Null when building a new route; the finish, duplicate, delete and status-update handlers use
    /// this to tell editing from creation.
    /// </summary>
    private Route _editedRoute;
    /// <summary>
    /// Sum of path lengths around the whole loop, or 0 when any leg has no path;
    /// UpdateEstimatedTime scales it by TickManager.TimePerTick for display.
    /// </summary>
    private int _estimatedTime;

    private int WorkerQuantity => workerQuantitySelector.CurrentQuantity;
    private int RunsQuantity => runsQuantitySelector.CurrentQuantity;
    private bool IsVoidItem => voidItemToggle.isOn;
    private bool IsSellItem => sellItemToggle.isOn;
    private bool IsPaused => pausedToggle.isOn;

    private void Awake()
    {
        addRouteButton.onClick.AddListener(() =>
        {
            SpawnRouteStep();
        });
        duplicateButton.onClick.AddListener(OnDuplicateRoute);
        deleteButton.onClick.AddListener(OnDeleteRoute);

        routeName.onValueChanged.AddListener(OnRouteNameChanged);

        // Unsubscribed in OnDestroy so the manager does not keep calling into a destroyed window.
        RouteManager.Instance.RouteStepUpdated += OnRouteStepUpdated;
    }

    private void OnDestroy()
    {
        RouteManager.Instance.RouteStepUpdated -= OnRouteStepUpdated;
    }

    public void InitializeNewRoute(BaseBuilding building = null)
    {
        // Need to do this before since spawning route steps can already call an event it depends on
        _initializing = false;
        Initialize(false);

        // The first step takes the given building, or one chosen by SelectBuilding when null; the
        // second is always auto-selected, so a new route starts with two linked steps.
        SpawnRouteStep(building);
        SpawnRouteStep();
        UpdateEstimatedTime();
        finishButton.onClick.AddListener(OnFinishRoute);
    }

    public void InitializeWithRoute(Route route, bool edit = true)
    {
        Initialize(edit);
        if (edit)
        {
            _editedRoute = route;
        }

        // Saving over a running route that has a nonzero run count goes through a confirmation
        // dialog about resetting runs; other saves finish directly.
        if (edit && !_editedRoute.Paused && _editedRoute.AmountOfRuns != 0)
        {
            finishButton.RegisterWithConfirmationDialog("game_dialog_confirm_reset_runs", OnFinishRoute);
        }
        else
        {
            finishButton.onClick.AddListener(OnFinishRoute);
        }

        var entries = new List<(NewRoutSelectionEntry, RouteStep, BaseBuilding)>();

        foreach (var routeStep in route.Steps)
        {
            // Matched by _id against every building on the grid, not only the route-usable list.
            var building = _builder.grid.GetAllGridObjectsBuildingsEnumerable()
                .Select(b => b.Instance.GetComponent<BaseBuilding>()).FirstOrDefault(x => x._id == routeStep.BuildingId);

            var entry = SpawnRouteStep(building).GetComponent<NewRoutSelectionEntry>();
            if (edit)
            {
                entry.DisableBuilding();
            }

            entries.Add((entry, routeStep, building));
        }

        // With all entries present, each one can now be linked to its own building and to the next
        // entry's building, wrapping from the last step back to the first.
        _initializing = false;
        entries.ForEach(entry =>
        {
            var entryIndex = GetNeighbourIndicesOfEntry(entry.Item1).nextIndex;
            entry.Item1.setBuilding(entry.Item3, entries[entryIndex].Item3, false, true);
        });
        // Items are applied in a second pass, after every entry has its building and next target.
        foreach (var entry in entries)
        {
            entry.Item1.SetItemToCarry(entry.Item2.ItemToCarry);
        }

        // Assigning text, unlike the SetIsOnWithoutNotify calls below, goes through the field's
        // value-changed event, which clears _shouldUpdateName.
        routeName.text = route.Name;
        workerQuantitySelector.SetQuantity(route.AssignedWorkers);
        runsQuantitySelector.SetQuantity(route.AmountOfRuns);
        sellItemToggle.SetIsOnWithoutNotify(route.AllowSellItemsAtMarketPlace);
        voidItemToggle.SetIsOnWithoutNotify(route.VoidItemEachStep);
        pausedToggle.SetIsOnWithoutNotify(route.Paused);
        UpdateEstimatedTime();
        UpdateSellItemToggle();

        // Shows the live run and status data straight away for a running route, without waiting
        // for the next RouteStepUpdated event.
        if (edit && !_editedRoute.Paused)
        {
            OnRouteStepUpdated(this, _editedRoute.Id);
        }
    }

    private void Initialize(bool edit)
    {
        title.SetText(edit ? "lbl_game_edit_route".Translate() : "lbl_game_new_route".Translate());
        addRouteButton.gameObject.SetActive(!edit);
        duplicateButton.gameObject.SetActive(edit);
        deleteButton.gameObject.SetActive(edit);
        _builder = GridManager.GridBuilder;
        // Only buildings whose definition has UsableInRoutes set can be chosen in the step
        // dropdowns.
        _buildingsToSelect = _builder.grid.GetAllGridObjectsBuildingsEnumerable()
            .Where(x => x.GridTypeDefinition is ModCore.IBuildingDefinition { UsableInRoutes: true })
            .Select(b => b.Instance.GetComponent<BaseBuilding>()).ToList();
        _shouldUpdateName = !edit;
        // Resets runs to 0; InitializeWithRoute later sets the saved count.
        runsQuantitySelector.SetQuantity(0);
    }

    private void OnFinishRoute()
    {
        // The checks run in order and the first failure shows a toast and returns, so the window
        // stays open for correction.
        if (string.IsNullOrWhiteSpace(routeName.text))
        {
            ToastManager.Instance.ShowToast(ToastType.DANGER, Translate("toast_error_notavalidroutename"));
            return;
        }

        if (_routeSelectionEntries.Count < 2)
        {
            ToastManager.Instance.ShowToast(ToastType.DANGER, Translate("toast_error_notenoughroutesteps"));
            return;
        }

        if (_routeSelectionEntries.Any(r => r.SelectedResourceToTransport == null))
        {
            ToastManager.Instance.ShowToast(ToastType.DANGER, Translate("toast_error_notallstepshaveitem"));
            return;
        }

        // CalculateTime returns 0 when any leg of the loop has no path, so 0 here means the route
        // cannot be walked.
        if (_estimatedTime <= 0)
        {
            ToastManager.Instance.ShowToast(ToastType.DANGER, Translate("toast_error_cantfindpathforroute"));
            return;
        }

        // Workers must be able to reach the first step's building from some recreation area.
        if (!SharedSpacePathFinder.HasPathBetweenAnyRecreationAreaAndBuilding(
                _builder.GetBuildingGridObjectForId(_routeSelectionEntries.First().Building._id)))
        {
            ToastManager.Instance.ShowToast(ToastType.DANGER, Translate("toast_error_norecreationareacanprovideworkers"));
            return;
        }

        if (!IsPaused)
        {
            // A new route, or one that was paused, needs all requested workers; a running route
            // only needs the increase. Example: 3 assigned, 5 requested gives 2; 2 requested gives
            // Math.Max(0, -1) = 0.
            var neededWorkers = _editedRoute is not { Paused: false }
                ? WorkerQuantity
                : Math.Max(0, WorkerQuantity - _editedRoute.AssignedWorkers);
            if (WorkerManager.Instance.GetAvailableWorkers() < neededWorkers)
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER, Translate("toast_error_notavailableenoughworkers"));
                return;
            }
        }

        var routeSteps = _routeSelectionEntries.Select(r => new RouteStep(r.Building._id, r.SelectedResourceToTransport))
            .ToList();

        if (_editedRoute != null)
        {
            _editedRoute.Name = routeName.text;
            _editedRoute.EstimatedTime = _estimatedTime;
            _editedRoute.AssignedWorkers = WorkerQuantity;
            _editedRoute.AmountOfRuns = RunsQuantity;
            _editedRoute.Paused = IsPaused;
            _editedRoute.VoidItemEachStep = IsVoidItem;
            _editedRoute.AllowSellItemsAtMarketPlace = IsSellItem;
            // The edited route is changed in place; when it is unpaused it is taken off the paused
            // list and requested again.
            _editedRoute.Steps = routeSteps;

            if (!IsPaused)
            {
                RouteManager.Instance.RemovePausedRoute(_editedRoute);
                EventManager.Instance.CallNewRouteRequestedEvent(_editedRoute);
            }
        }
        else
        {
            var route = new Route(routeName.text, _estimatedTime, WorkerQuantity, RunsQuantity, IsVoidItem, IsSellItem, IsPaused, routeSteps);
            // A paused new route only goes on the paused list; an active one is sent through the
            // new-route event.
            WorkerManager.Instance.CurrentRouteIndex++;
            if (IsPaused)
            {
                RouteManager.Instance.AddRouteIfPaused(route);
            }
            else
            {
                EventManager.Instance.CallNewRouteRequestedEvent(route);
            }
        }

        CloseWindow();
    }

    private void OnDuplicateRoute()
    {
        if (_editedRoute == null)
        {
            return;
        }

        // The copy opens in a fresh window in non-edit mode, so saving there creates a separate
        // route and leaves the original alone.
        WindowManager.Instance.SpawnWindow(null, action: go =>
        {
            var route = go.GetComponent<NewRouteWindow>();
            route.ClearEntries();
            route.InitializeWithRoute(_editedRoute.Copy(), false);
        }, window: newRouteWindowPrefab);
    }

    private void OnDeleteRoute()
    {
        if (_editedRoute == null)
        {
            return;
        }

        // The route is removed both from worker handling and from the paused list, so this works
        // whether or not it was running.
        WorkerManager.Instance.DeleteRoute(_editedRoute, false);
        RouteManager.Instance.DeletePausedRoute(_editedRoute);
        CloseWindow();
    }

    private void OnRouteNameChanged(string newName)
    {
        _shouldUpdateName = false;
    }

    private void OnRouteStepUpdated(object sender, Guid routeId)
    {
        // Updates are paired with entries by index, so they are skipped when the user has added or
        // removed steps and the counts differ.
        if (_editedRoute == null || _editedRoute.Id != routeId || _editedRoute.Steps.Count != _routeSelectionEntries.Count)
        {
            return;
        }

        for (var i = 0; i < _routeSelectionEntries.Count; i++)
        {
            _routeSelectionEntries[i].UpdateStatusAndRunCount(_editedRoute.AmountOfRuns, _editedRoute.Steps[i]);
        }
    }

    private GameObject SpawnRouteStep(BaseBuilding building = null)
    {
        var routeStep = Instantiate(routeSelectionPrefab, routeSelectionContent.transform);
        // Instantiate adds "(Clone)" to the name; resetting it lets ClearEntries find entries by
        // the prefab name.
        routeStep.name = routeSelectionPrefab.name;

        // Keeps the add-step control after the newest entry.
        addRouteTransform.SetAsLastSibling();

        var entry = routeStep.GetComponent<NewRoutSelectionEntry>();

        _routeSelectionEntries.Add(entry);
        // Every entry starts on the first selectable building; SelectBuilding then picks the real
        // one unless initialization is running.
        entry.Initialize(_buildingsToSelect[0], _buildingsToSelect);

        entry.buildingDropdown.onValueChanged.AddListener(i =>
        {
            UpdateBuilding(i, entry);
        });

        entry.removeBuildingFromRouteButton.onClick.AddListener(() =>
        {
            // Before removal, the previous entry is pointed at the entry after the removed one;
            // the flag marks it as last when the removed entry was at the end. Example with 3
            // entries, removing index 2: entry 1 now targets entry 0 and becomes last.
            var (prevIndex, currIndex, nextIndex) = GetNeighbourIndicesOfEntry(entry);
            _routeSelectionEntries[prevIndex].setBuilding(_routeSelectionEntries[prevIndex].Building, _routeSelectionEntries[nextIndex].Building,
                                                          currIndex == _routeSelectionEntries.Count - 1);
            _routeSelectionEntries.Remove(entry);
            UpdateChildArrows();
            UpdateRouteName();
            UpdateEstimatedTime();
            UpdateSellItemToggle();
        });

        SelectBuilding(building, entry);
        UpdateChildArrows();
        UpdateRouteName();

        return routeStep;
    }

    /// <summary>
    /// Picks a building for a new entry: the given one, else the most recently placed building if
    /// it differs from the previous step's and its input buffer has room, else a candidate from the
    /// end of the list.
    /// </summary>
    private void SelectBuilding(BaseBuilding building, NewRoutSelectionEntry entry)
    {
        if (_initializing)
        {
            return;
        }

        if (building != null)
        {
            UpdateBuilding(_buildingsToSelect.IndexOf(building), entry);
            return;
        }

        var (prevIndex, _, _) = GetNeighbourIndicesOfEntry(entry);

        if (GridManager.Instance.LastPlacedBuilding != null)
        {
            var lastPlaced = GridManager.Instance.LastPlacedBuilding;
            if (lastPlaced._id != _routeSelectionEntries[prevIndex].Building._id && lastPlaced.GetInputBuffer().HasRoom())
            {
                UpdateBuilding(_buildingsToSelect.IndexOf(lastPlaced), entry);
                return;
            }
        }

        // Starts from the last candidate and steps back while the candidate matches the previous
        // step's building and has room, never going below index 0.
        var index = _buildingsToSelect.Count - 1;
        while (index > 0 && _routeSelectionEntries[prevIndex].Building._id == _buildingsToSelect[index]._id &&
               _buildingsToSelect[index].GetInputBuffer().HasRoom())
        {
            index--;
        }

        UpdateBuilding(index, entry);
    }

    private void UpdateChildArrows()
    {
        for (var i = 0; i < _routeSelectionEntries.Count; i++)
        {
            _routeSelectionEntries[i].UpdateIndexAndArrows(i, _routeSelectionEntries.Count - 1);
        }
    }

    private void UpdateBuilding(int indexOfBuilding, NewRoutSelectionEntry entry)
    {
        // The chosen building goes to this entry and also becomes the previous entry's next
        // target, so the loop stays linked.
        indexOfBuilding = Mathf.Clamp(indexOfBuilding, 0, _buildingsToSelect.Count);
        var (prevIndex, currIndex, nextIndex) = GetNeighbourIndicesOfEntry(entry);
        _routeSelectionEntries[prevIndex].setBuilding(_routeSelectionEntries[prevIndex].Building, _buildingsToSelect[indexOfBuilding],
                                                      prevIndex == _routeSelectionEntries.Count - 1);
        entry.setBuilding(_buildingsToSelect[indexOfBuilding], _routeSelectionEntries[nextIndex].Building, currIndex == _routeSelectionEntries.Count - 1);
        UpdateEstimatedTime();
        UpdateRouteName();
        UpdateSellItemToggle();
    }

    private void UpdateEstimatedTime()
    {
        _estimatedTime = CalculateTime();
        // Example: 40 ticks at 0.5 seconds per tick shows "~20s"; a zero time shows "/".
        estimatedTimeText.SetText(_estimatedTime <= 0
            ? "/"
            : $"~{(int)Math.Round(_estimatedTime * TickManager.Instance.TimePerTick)}s");
    }

    private void UpdateRouteName()
    {
        if (!_shouldUpdateName)
        {
            return;
        }

        // Builds the name from the step buildings, e.g. "Quarry -> Marketplace", set without
        // notify so _shouldUpdateName stays on.
        routeName.SetTextWithoutNotify(string.Join(" -> ", _routeSelectionEntries.Select(x => x.Building.Name)));
    }

    private void UpdateSellItemToggle()
    {
        sellItemToggleWrapper.SetActive(
            _routeSelectionEntries.Any(x => x.Building.BuildingTypeId == (EnumBase)BuildingType.Marketplace));
    }

    /// <summary>
    /// Adds the path length of each leg, including the closing leg from the last step back to the
    /// first. Example: steps A, B, C give A to B, B to C and C to A. Fewer than two steps, or any
    /// leg without a path, returns 0.
    /// </summary>
    private int CalculateTime()
    {
        var steps = _routeSelectionEntries.Select(r => new RouteStep(r.Building._id, r.SelectedResourceToTransport)).ToList();

        var time = 0;
        var success = true;
        if (steps.Count <= 1)
        {
            return 0;
        }

        for (var i = 0; i < steps.Count; i++)
        {
            BuildingLocation from;
            BuildingLocation to;
            if (i == steps.Count - 1)
            {
                from = MapEntryToLocation(steps[i]);
                to = MapEntryToLocation(steps[0]);
            }
            else
            {
                from = MapEntryToLocation(steps[i]);
                to = MapEntryToLocation(steps[i + 1]);
            }

            if (SharedSpacePathFinder.HasOrCalculatePathBetweenBuildings(from, to))
            {
                time += SharedSpacePathFinder.GetPathLengthBetweenBuildings(from, to);
            }
            else
            {
                success = false;
            }
        }

        if (!success)
        {
            return 0;
        }

        return time;
    }

    /// <summary>
    /// Turns a step into its building's grid footprint plus the terrain height at the footprint's
    /// start corner, as expected by the path finder.
    /// </summary>
    private BuildingLocation MapEntryToLocation(RouteStep step)
    {
        var grid = _builder.GetBuildingGridObjectForId(step.BuildingId);
        var heightAtGridPosition =
            WorldDataHelper.GetHeightForGlobalPosition(World.Instance, grid.StartX, grid.StartZ);
        return new BuildingLocation(grid.StartX, grid.StartZ, grid.Width, grid.Height, heightAtGridPosition);
    }

    /// <summary>
    /// Wraps at both ends. Example with 3 entries: index 0 gives prev 2 and next 1; index 2 gives
    /// prev 1 and next 0. A single entry is its own prev and next.
    /// </summary>
    private (int prevIndex, int currIndex, int nextIndex) GetNeighbourIndicesOfEntry(NewRoutSelectionEntry entry)
    {
        var currIndex = _routeSelectionEntries.IndexOf(entry);
        var nextIndex = currIndex + 1 >= _routeSelectionEntries.Count ? 0 : currIndex + 1;
        var prevIndex = currIndex - 1 < 0 ? _routeSelectionEntries.Count - 1 : currIndex - 1;
        return (prevIndex, currIndex, nextIndex);
    }

    private string Translate(string key)
    {
        return LocalisationSystem.GetLocalisedValue(key);
    }

    public void CloseWindow()
    {
        WindowManager.Instance.WindowDestroyed(this.gameObject);
    }

    /// <summary>
    /// Removes entry objects by their prefab name, leaving the add-step control and other children
    /// under the content.
    /// </summary>
    private void ClearEntries()
    {
        foreach (RectTransform t in routeSelectionContent.transform)
        {
            if (t.name == routeSelectionPrefab.name)
            {
                Destroy(t.gameObject);
            }
        }
    }
}
