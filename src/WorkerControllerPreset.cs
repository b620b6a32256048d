/*
 * A serializable snapshot of one worker's state: its position, route progress, targets, building
 * links, recreation target, attributes and inventory. The only way to fill it is the constructor.
 * All properties are get-only except Inventory.
 */
using System;
using System.Collections.Generic;
using RensaTro.Items;
using UnityEngine;

[Serializable]
public class WorkerControllerPreset
{
    public WorkerControllerPreset(Guid id, Vector3 position, Guid routeId, int currentRouteStepIndex, bool acceptedRouteStep, bool firstDeparture, List<Guid> targets, Guid assignedToBuilding, Guid currentBuilding, bool promisedToWork, Guid targetRecreationArea, WorkerAttributes attributes, List<ResourceRequirement> inventory)
    {
        ID = id;
        Position = position;
        Attributes = attributes;

        this.RouteId = routeId;
        this.CurrentRouteStepIndex = currentRouteStepIndex;
        this.AcceptedRouteStep = acceptedRouteStep;
        this.FirstDeparture = firstDeparture;
        // The lists are stored by reference, so later changes to the caller's lists also show
        // here.
        this.Targets = targets;
        this.AssignedToBuilding = assignedToBuilding;
        this.CurrentBuilding = currentBuilding;
        this.PromisedToWork = promisedToWork;
        this.TargetRecreationArea = targetRecreationArea;
        this.Inventory = inventory;
    }

    public Guid ID { get; }
    public Guid RouteId { get; }
    public int CurrentRouteStepIndex { get; }
    public bool AcceptedRouteStep { get; }
    public bool FirstDeparture { get; }
    public List<Guid> Targets { get; }
    public Guid AssignedToBuilding { get; }
    public Guid CurrentBuilding { get; }
    public bool PromisedToWork { get; }
    public Guid TargetRecreationArea { get; }
    public WorkerAttributes Attributes { get; }
    public Vector3 Position { get; }
    /// <summary>
    /// The only property that can be replaced after construction.
    /// </summary>
    public List<ResourceRequirement> Inventory { get; set; }
}
