/*
 * Represents one stop on a route: a building to visit and an item to carry, with counters of
 * accepted and successful visits. Both counters stay between zero and the route's run count. A
 * worker calls RouteStepAccepted on taking the step and RouteStepPerformed when it ends, and a
 * failed result gives back one accepted slot.
 */
using System;
using RensaTro.Items;
using RensaTro.Pathfinding;

public class RouteStep
{
    public Guid BuildingId { get; set; }
    public ResourceBase ItemToCarry { get; set; }
    public RouteStepResult LastRouteStepResult { get; set; }
    public int SuccessCount { get; set; }
    public int AcceptedCount { get; set; }

    public RouteStep() { }

    public RouteStep(Guid buildingId, ResourceBase itemToCarry)
    {
        BuildingId = buildingId;
        ItemToCarry = itemToCarry;
        SuccessCount = 0;
        AcceptedCount = 0;
    }

    public bool StillHasToDoStep(int amountOfRuns)
    {
        // && binds tighter than ||, so zero runs always yields true. Otherwise both counters must
        // be below the limit; runs 3, success 1 and accepted 3 gives false.
        return amountOfRuns == 0 || SuccessCount < amountOfRuns && AcceptedCount < amountOfRuns;
    }

    public void RouteStepAccepted(WorkerController worker)
    {
        // With zero runs, nothing is tracked and the worker flag is left untouched.
        if(worker.Route.AmountOfRuns == 0)
            return;

        worker.acceptedRouteStep = true;
        // Capped so repeated accepts never push the count past the run limit.
        AcceptedCount = Math.Min(AcceptedCount + 1, worker.Route.AmountOfRuns);
    }

    public void RouteStepPerformed(Route route, RouteStepResult result)
    {
        LastRouteStepResult = result;
        // During the route's first departure a success is stored as the last result but not
        // counted.
        if (!route.FirstDeparture && route.AmountOfRuns != 0 && result == RouteStepResult.Success)
        {
            SuccessCount = Math.Min(SuccessCount + 1, route.AmountOfRuns);
        }
        else if(route.AmountOfRuns != 0 && result != RouteStepResult.Success)
        {
            // Failure releases one reservation, never going below zero.
            AcceptedCount = Math.Max(AcceptedCount - 1, 0);
        }
    }

    public void Reset()
    {
        SuccessCount = 0;
        AcceptedCount = 0;
        // Success is the starting last result after a reset.
        LastRouteStepResult = RouteStepResult.Success;
    }
}
