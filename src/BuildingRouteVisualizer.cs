/*
 * Lists the routes that involve the building linked to the owning drag window, using
 * ExtendedRouteSummary rows. OnEnable reads the building id, fills the list from RouteManager and
 * subscribes to the new-route, tick and list events; OnDisable removes those subscriptions. Each
 * tick replaces the list with RouteManager's current routes, and new routes that touch the
 * building are appended. Added rows are initialized with their route and the building id, changed
 * rows are refreshed, and a row's delete event removes its route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using Events;
using UnityEngine;

public class BuildingRouteVisualizer : BaseListSpawnerWindow<Route>
{
    [SerializeField]
    private DragWindow window;
    private Guid buildingId;

    private void OnItemAddedToList(object sender, (Route, GameObject) e)
    {
        
        var routeSummary = e.Item2.GetComponent<ExtendedRouteSummary>();
        routeSummary.Initialize(e.Item1, buildingId);
        routeSummary.ItemDeleted += OnItemDeleted;
    }

    private void OnTick(object sender, EventArgs e)
    {
        UpdateVisuals();
    }

    private void UpdateVisuals()
    {
        var routes = MonoSingleton<RouteManager>.Instance.GetAllRoutesForBuilding(buildingId).ToList();
        OverrideListItems(routes);
    }

    private void OnItemChanged(object sender, (Route, GameObject) e)
    {
        var routeSummary = e.Item2.GetComponent<ExtendedRouteSummary>();
        routeSummary.UpdateVisuals(e.Item1, buildingId);
    }

    private void OnItemDeleted(object sender, Route e)
    {
        ListItems.Remove(e);
    }

    private void ShowHistory(List<Route> historyItemsToShow)
    {
        InitializeList(historyItemsToShow);
    }

    private void OnNewRouteRequested(object sender, NewRouteRequestedArgs item)
    {
        // A route belongs here if any of its steps has this building's id.
        if (item.Route.Steps.Select(x => x.BuildingId).Contains(buildingId))
        {
            ListItems.Add(item.Route);
        }
    }

    private void OnEnable()
    {
        buildingId = window.LinkedBuildingId;
        MonoSingleton<EventManager>.Instance.NewRouteRequested += OnNewRouteRequested;
        // Subscribed before ShowHistory, so any ItemAdded raised while the initial list is built
        // reaches OnItemAddedToList.
        ItemAdded += OnItemAddedToList;
        ShowHistory(MonoSingleton<RouteManager>.Instance.GetAllRoutesForBuilding(buildingId).ToList());
        
        MonoSingleton<EventManager>.Instance.Tick += OnTick;

        ItemChanged += OnItemChanged;
    }

    private void OnDisable()
    {
        MonoSingleton<EventManager>.Instance.NewRouteRequested -= OnNewRouteRequested;
        ItemAdded -= OnItemAddedToList;
        MonoSingleton<EventManager>.Instance.Tick -= OnTick;
        ItemChanged -= OnItemChanged;
    }
}
