/*
 * Holds a worker route: ordered steps, a run count, worker assignment and behaviour flags. Each
 * step keeps its own success and accepted counters; the main constructor zeroes them. The route
 * counts as done once every item-carrying step has reached AmountOfRuns. It shows a single toast
 * on finish or pause until that is reset, and Copy produces a fresh route with the same settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Enums;
using UnityEngine;

public class Route
{
    public Guid Id;
    public bool Deleted = false;
    public string Name { get; set; }
    public int EstimatedTime { get; set; }
    public int AssignedWorkers { get; set; }
    public int AmountOfRuns { get; set; }
    public bool FirstDeparture { get; set; }
    public bool VoidItemEachStep { get; set; }
    public bool AllowSellItemsAtMarketPlace { get; set; }
    public bool Paused { get; set; }
    public List<RouteStep> Steps { get; set; } = new List<RouteStep>();
    private bool _toastShown = false;

    /// <summary>
    /// Leaves Id as an empty Guid and skips the step reset, unlike the full constructor.
    /// </summary>
    public Route()
    {

    }

    public Route(string name, int estimatedTime, int assignedWorkers, int runsQuantity, bool voidItemEachStep, bool sellItem, bool paused, List<RouteStep> steps)
    {
        Id = Guid.NewGuid();
        Name = name;
        EstimatedTime = estimatedTime;
        AssignedWorkers = assignedWorkers;
        AmountOfRuns = runsQuantity;
        // RouteStep.RouteStepPerformed reads this flag and does not count successes while it is
        // true.
        FirstDeparture = true;
        VoidItemEachStep = voidItemEachStep;
        AllowSellItemsAtMarketPlace = sellItem;
        Paused = paused;
        Steps = steps;
        // Requires a non-null steps list; a null list would throw here.
        ResetAllStepCounts();
    }

    void ResetAllStepCounts()
    {
        Steps.ForEach(step => step.Reset());
    }

    public bool HaveAllStepsDoneAllRuns()
    {
        // A run count of zero makes the route count as done at once.
        if (AmountOfRuns == 0)
            return true;

        // Steps carrying NoItem are ignored. With AmountOfRuns 3 and carrying steps at 3 and 2
        // successes, this returns false; a route with no carrying steps returns true.
        return Steps.Where( step => step.ItemToCarry.IsSpecificItemType(  (long) SpecificItemType.NoItem ) == false ).Any(step => step.SuccessCount < AmountOfRuns) == false;
    }

    public void HandleShowToast()
    {
        // Only the first call shows a toast; later calls do nothing until ResetToastShown clears
        // the flag.
        if (_toastShown)
            return;
        _toastShown = true;
        // The text depends on Paused at the moment of the call and is appended to the route name.
        var lokalizedText = Paused ?
            LocalisationSystem.GetLocalisedValue("toast_info_routepaused") :
            LocalisationSystem.GetLocalisedValue("toast_info_routefinished");
        ToastManager.Instance.ShowToast(ToastType.INFO, $"{Name} {lokalizedText}", 10.0f);
    }

    public void ResetToastShown()
    {
        _toastShown = false;
    }

    public Route Copy()
    {
        // Steps are rebuilt with zeroed counters, but the ItemToCarry objects are shared with the
        // original. The constructor gives the copy a new Id and FirstDeparture true; Deleted and
        // the toast flag are not carried.
        var intSteps = Steps.Select(step => new RouteStep(step.BuildingId, step.ItemToCarry)).ToList();
        return new Route(Name, EstimatedTime, AssignedWorkers, AmountOfRuns, VoidItemEachStep, AllowSellItemsAtMarketPlace, Paused, intSteps);
    }
}
