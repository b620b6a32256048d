/*
 * Acts as a central hub for game events. Each event has a matching Call method that wraps its
 * arguments in an args object and raises the event with the manager as sender. Publishers and
 * listeners only share this singleton instance, so neither needs a reference to the other. Every
 * Call method uses a null-conditional invoke, so raising an event with no subscribers does
 * nothing. ResetEvents drops the subscribers of a subset of the events, and FISceneManager calls
 * it when returning to the main menu.
 */
using System;
using System.Collections.Generic;
using RensaTro.Items;
using RensaTro.Utils;
using Events;
using UI.BuildingMenu;
using JetBrains.Annotations;
using ModCore;
using static RensaTro.GridMap.Scripts.GridBuilder;
using RensaTro.Buildings;

namespace RensaTro
{
    public class EventManager : MonoSingleton<EventManager>
    {
        /// <summary>
        /// Raised once per game tick by TickManager.Update, directly before the WorldEventManager's
        /// own tick call.
        /// </summary>
        public event EventHandler Tick;


        public void CallTickEvent()
        {
            // Passes EventArgs.Empty, so handlers get a non-null args object, unlike the
            // parameterless events further down that pass null.
            Tick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Assigning null to each listed event removes all of its subscribers at once. Tick,
        /// InputAction, BuildingMoved, WeatherEffectsChanged and StationSFXChanged are not in the
        /// list, so their subscribers stay attached after this call. Any new event whose handlers
        /// should be dropped with the others has to be added here.
        /// </summary>
        public void ResetEvents()
        {
            UpdateGlobalInventory = null;
            GlobalInventoryChanged = null;
            SelectedGridItemForPlacement = null;
            SelectedGridItemForMovement = null;
            SelectedCategory = null;
            ClearSelected = null;
            WorkerArrivesAtBuilding = null;
            WorkerDepartsFromBuilding = null;
            NewRouteRequested = null;
            BuildingTooltip = null;
            BuildingPlaced = null;
            BuildingDeleted = null;
            RoadPlaced = null;
            RoadDeleted = null;
            UpdateMiniMapColour = null;
            BuildingGroupSelected = null;
        }

        public event EventHandler<InputActionEventArgs> InputAction;

        /// <summary>
        /// Bundles the three input action lists, for button, button-up and button-down states, into
        /// one args object, so a single event carries all of them.
        /// </summary>
        public void CallInputActionEvent(List<global::InputAction> buttonInputActions, List<global::InputAction> buttonUpInputActions, List<global::InputAction> buttonDownInputActions)
        {
            InputAction?.Invoke(this, new InputActionEventArgs(buttonInputActions, buttonUpInputActions, buttonDownInputActions));
        }


        public event EventHandler<GlobalInventoryEventArgs> UpdateGlobalInventory;

        public void CallUpdateGlobalInventoryEvent(ResourceBase resource, int amount)
        {
            UpdateGlobalInventory?.Invoke(this, new GlobalInventoryEventArgs(resource, amount));
        }

        public event EventHandler<GlobalInventoryEventArgs> GlobalInventoryChanged;

        public void CallGlobalInventoryChangedEvent(ResourceBase resource, int amount)
        {
            GlobalInventoryChanged?.Invoke(this, new GlobalInventoryEventArgs(resource, amount));
        }

        /// <summary>
        /// BuildingGroupEntry is used directly as the args type, so handlers receive the entry
        /// object itself rather than a wrapper.
        /// </summary>
        public event EventHandler<BuildingGroupEntry> BuildingGroupSelected;

        public void CallBuildingGroupSelectedEvent(BuildingGroupEntry buildingGroupEntry)
        {
            BuildingGroupSelected?.Invoke(this, buildingGroupEntry);
        }

        public event EventHandler<GridItemPlacedEvent> SelectedGridItemForPlacement;

        /// <summary>
        /// The event is raised when an item is chosen for placement, but its args type is
        /// GridItemPlacedEvent, carrying the definition and model index together.
        /// </summary>
        public void CallSelectedGridItemForPlacementEvent(IGridTypeDefinition definition, int modelIndex)
        {
            SelectedGridItemForPlacement?.Invoke(this, new GridItemPlacedEvent(definition, modelIndex));
        }

        public event EventHandler<GridItemMovementEvent> SelectedGridItemForMovement;

        /// <summary>
        /// Unlike the placement selection, this also carries the GridObject that already exists on
        /// the grid and is being moved.
        /// </summary>
        public void CallSelectedGridItemForMovementEvent(IGridTypeDefinition definition, int modelIndex, GridObject gridObject)
        {
            SelectedGridItemForMovement?.Invoke(this, new GridItemMovementEvent(definition, modelIndex, gridObject));
        }

        public event EventHandler<EnumEventArgs<Category>> SelectedCategory;
        public void CallSelectedCategory(Category category)
        {
            SelectedCategory?.Invoke(this, new EnumEventArgs<Category>(category));
        }

        public event EventHandler ClearSelected;

        public void CallClearSelected()
        {
            // Passes null as the args, so handlers of this event must not read from their
            // EventArgs parameter; RoadPlaced, UpdateMiniMapColour and StationSFXChanged do the
            // same.
            ClearSelected?.Invoke(this, null);
        }

        public event EventHandler<WorkerBuildingInteractionBuildingEventArgs> WorkerArrivesAtBuilding;
        public void CallWorkerArrivesAtBuildingEvent(Guid id, GridObject gridObject)
        {
            WorkerArrivesAtBuilding?.Invoke(this, new WorkerBuildingInteractionBuildingEventArgs(id, gridObject));
        }

        public event EventHandler<WorkerBuildingInteractionBuildingEventArgs> WorkerDepartsFromBuilding;
        public void CallWorkerDepartsFromBuildingEvent(Guid id, GridObject gridObject)
        {
            WorkerDepartsFromBuilding?.Invoke(this, new WorkerBuildingInteractionBuildingEventArgs(id, gridObject));
        }

        public event EventHandler<NewRouteRequestedArgs> NewRouteRequested;
        public void CallNewRouteRequestedEvent(Route route)
        {
            NewRouteRequested?.Invoke(this, new NewRouteRequestedArgs(route));
        }

        public event EventHandler<TooltipEventArgs> BuildingTooltip;

        public void CallBuildingTooltipEvent(string title)
        {
            BuildingTooltip?.Invoke(this, new TooltipEventArgs(title));
        }

        public event EventHandler<BuildingPlacedEventArgs> BuildingPlaced;

        public void CallBuildingPlacedEvent(GridObject gridObject, BaseBuilding building)
        {
            BuildingPlaced?.Invoke(this, new BuildingPlacedEventArgs(gridObject, building));
        }

        public event EventHandler<BuildingDeletedEventArgs> BuildingDeleted;

        public void CallBuildingDeletedEvent(GridObject gridObject)
        {
            BuildingDeleted?.Invoke(this, new BuildingDeletedEventArgs(gridObject));
        }

        /// <summary>
        /// CanBeNull only informs JetBrains code analysis. It does not change how the event is
        /// raised, and this event is also absent from ResetEvents.
        /// </summary>
        [CanBeNull] public event EventHandler<BuildingMovedEventArgs> BuildingMoved;

        public void CallBuildingMovedEvent(GridObject gridObject)
        {
            BuildingMoved?.Invoke(this, new BuildingMovedEventArgs(gridObject));
        }

        public event EventHandler RoadPlaced;

        public void CallRoadPlacedEvent()
        {
            RoadPlaced?.Invoke(this, null);
        }

        public event EventHandler<RoadDeletedEventArgs> RoadDeleted;

        /// <summary>
        /// The deleted road is identified by its grid x and z coordinates alone, with no GridObject
        /// attached.
        /// </summary>
        public void CallRoadDeletedEvent(int x, int z)
        {
            RoadDeleted?.Invoke(this, new RoadDeletedEventArgs(x, z));
        }

        public event EventHandler UpdateMiniMapColour;

        public void CallUpdateMiniMapColourEvent()
        {
            UpdateMiniMapColour?.Invoke(this, null);
        }

        /// <summary>
        /// The bool itself is the args type, so handlers receive the new weather effects setting
        /// directly.
        /// </summary>
        public event EventHandler<bool> WeatherEffectsChanged;

        public void CallWeatherEffectsChanged(bool newValue)
        {
            WeatherEffectsChanged?.Invoke(this, newValue);
        }


        public event EventHandler StationSFXChanged;

        public void CallStationSFXChanged()
        {
            StationSFXChanged?.Invoke(this, null);
        }
    }
}
