/*
 * Tracks every hired worker by id, hires, places and fires them, and pays their daily wages.
 * Engine events drive it: a building that needs staff, or a route request, picks the nearest
 * worker who can reach it. That worker is marked as promised and queued, and each tick sends out
 * at most one queued promise. When a worker reaches a building, the arrival handler scores the
 * route step just finished, unloads items into fuel and input buffers, and picks up the next item.
 * It then boots the worker home or lets it go on. Road and building changes are batched into flags
 * and lists, and the next tick clears the pathfinding caches once for all of them.
 */
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using RensaTro.Items;
using RensaTro.Pathfinding;
using RensaTro.SaveSystem;
using Events;
using Pathfinding;
using Pathfinding.CooperativePathfinding;
using Unity.Mathematics;
using UnityEngine;
using Utils;
using Random = UnityEngine.Random;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RensaTro
{
    public class WorkerManager : MonoSingleton<WorkerManager>,ISaveSystemEntity, IDisposable
    {
        /// <summary>
        /// Gold taken by TryHireWorker for each new hire, through GoldHelper.RemoveGold.
        /// </summary>
        [SerializeField] public int workerPrice = 175;

        /// <summary>
        /// Gold paid per hired worker on each day change, so the total wage is the hired count
        /// times this value.
        /// </summary>
        [SerializeField] public int workerDayWage = 25;
        
        /// <summary>
        /// Prefab instantiated for every new worker; Start replaces any serialized value with the
        /// addressable "Prefabs/Worker".
        /// </summary>
        [SerializeField] private GameObject workerTemplate;

        // Dictionary with model numbers and matching female worker models
        private Dictionary<int, GameObject> FemaleWorkerModels;

        /// <summary>
        /// Item types IsWildCard treats as wildcards. NoItem is in the list, so a step carrying
        /// NoItem also goes through ProcessWildCard and falls into its final branch.
        /// </summary>
        private readonly List<long> _allWildCardTypes = new()
        {
            (EnumBase)SpecificItemType.NoItem,
            (EnumBase)SpecificItemType.WildCardAnyHeatSource,
            (EnumBase)SpecificItemType.WildCardAnyMaterial,
            (EnumBase)SpecificItemType.WildCardAnyFinishedItem,
            (EnumBase)SpecificItemType.WildCardAnyValidItem,
        };

        /// <summary>
        /// Buildings that need staff, keyed by their grid object. Only buildings with a non-zero
        /// workersRequired are added, in OnBuildingPlaced, and OnBuildingDeleted removes them.
        /// </summary>
        private readonly Dictionary<GridBuilder.GridObject, BaseBuilding> _buildingsRequestingWorkers = new();
        /// <summary>
        /// First-in first-out queue of workers already chosen for a building or route;
        /// HandleSendingWorkersOut takes out one per tick.
        /// </summary>
        private readonly Queue<WorkerPromise> _promisedWorkersToSendOut = new();

        /// <summary>
        /// Road cells deleted since the last tick, collected so the pathfinding cache is cleared
        /// once per tick for all of them.
        /// </summary>
        private readonly List<int2> _roadsDeleted = new();

        public int CurrentRouteIndex = 1;
        
        private GridBuilder gridBuilder;
        
        // Dictionary with model numbers and matching male worker models
        private Dictionary<int, GameObject> MaleWorkerModels;

        /// <summary>
        /// Every hired worker, keyed by worker id. Its count is the hired total used for wages and
        /// the hiring cap.
        /// </summary>
        private Dictionary<Guid, WorkerController> Workers;
        
        /// <summary>
        /// Raised with the (available, total) pair from GetWorkers whenever a worker is hired,
        /// fired, assigned or booted.
        /// </summary>
        public event EventHandler<(int, int)> WorkerAssignmentChanged;

        /// <summary>
        /// Capacity of each recreation area: 50 when LimitedBuild is on, otherwise 25.
        /// </summary>
        public static int WorkersPerRecreationArea => MonoSingleton<BuildFeatureManager>.Instance.LimitedBuild ? 50 : 25;

        /// <summary>
        /// Set by any road placement and cleared on the next tick, so many placements in one tick
        /// cause only one cache clear.
        /// </summary>
        private bool _roadsPlaced;

        /// <summary>
        /// Request flag; the next OnTick clears it and runs one assignment pass.
        /// </summary>
        public bool TryToAssignWorkersNextTick;

        /// <summary>
        /// Parent transform for workers once they are sent out. Start falls back to this manager's
        /// own transform when no "Workers" child is found.
        /// </summary>
        public static Transform workerParentCollection;

        /// <summary>
        /// Subscribes to every game event this manager handles and loads the worker models.
        /// WaitForCompletion blocks, so all models are ready before any hire.
        /// </summary>
        private void Start()
        {
            Workers = new();
            MonoSingleton<EventManager>.Instance.Tick += OnTick;
    
            MonoSingleton<EventManager>.Instance.RoadPlaced += OnRoadPlaced;
            MonoSingleton<EventManager>.Instance.RoadDeleted += OnRoadDeleted;
    
            MonoSingleton<EventManager>.Instance.WorkerArrivesAtBuilding += WorkerArrivedAtBuilding;

            MonoSingleton<EventManager>.Instance.NewRouteRequested += OnNewRouteRequested;

            MonoSingleton<EventManager>.Instance.BuildingPlaced += OnBuildingPlaced;

            MonoSingleton<EventManager>.Instance.BuildingMoved += OnBuildingMoved;
            MonoSingleton<EventManager>.Instance.BuildingDeleted += OnBuildingDeleted;
            
            MonoSingleton<DayNightManager>.Instance.DayChanged += OnDayChanged;

            workerTemplate = Addressables.LoadAssetAsync<GameObject>("Prefabs/Worker").WaitForCompletion();
            MaleWorkerModels = new Dictionary<int, GameObject>();
            FemaleWorkerModels = new Dictionary<int, GameObject>();

            // Intersection merge mode loads only assets that carry both the "workers" and "male"
            // labels.
            var loadHandle = Addressables.LoadAssetsAsync<GameObject>(new List<string>() { "workers", "male" }, (GameObject) =>
            {
            }, Addressables.MergeMode.Intersection);

            foreach (var loadedModel in loadHandle.WaitForCompletion())
            {
                // The model number is the second underscore-separated part of the asset name, e.g.
                // a name ending "_3" gives key 3. A name without a numeric second part makes
                // Int32.Parse throw, and a repeated number makes Add throw.
                var workerModelNumber = Int32.Parse(loadedModel.name.Split('_')[1]);
                MaleWorkerModels.Add(workerModelNumber, loadedModel);
            }
            
            loadHandle = Addressables.LoadAssetsAsync<GameObject>(new List<string>() { "workers", "female" }, (GameObject) =>
            {
            }, Addressables.MergeMode.Intersection);
            
            foreach (var loadedModel in loadHandle.WaitForCompletion())
            {
                var workerModelNumber = Int32.Parse(loadedModel.name.Split('_')[1]);
                FemaleWorkerModels.Add(workerModelNumber, loadedModel);
            }

            Workers = new Dictionary<Guid, WorkerController>();
            // Null if no object is tagged GridBuilder; GetNearestAvailableWorker dereferences it.
            gridBuilder = GameObject.FindGameObjectWithTag("GridBuilder")?.GetComponent<GridBuilder>();
            workerParentCollection = GameObject.FindWithTag("EntityParents")?.FindTransformInChildWithName("Workers") ?? transform;
        }
        
        /// <summary>
        /// Pays the whole day's wages at once, e.g. 8 workers × 25 = 200 gold. If the gold is
        /// short, nothing is deducted and the game-over screen is shown.
        /// </summary>
        private void OnDayChanged(object sender, EventArgs e)
        {
            var amountToPay = TotalWagesToPay;
            if (GoldHelper.HasEnoughGold(amountToPay))
            {
                GoldHelper.RemoveGold(amountToPay);
                ToastManager.Instance.ShowToast(ToastType.INFO,
                    LocalisationSystem.GetLocalisedValue("daily_paid_workers") + $"({amountToPay}<sprite=0>)");
            }
            else
            {
                MonoSingleton<UIManager>.Instance.ShowGameOver();
            }
        }

        /// <summary>
        /// Removes the same handlers Start added, so destroyed managers stop receiving events.
        /// </summary>
        private void OnDestroy()
        {
            MonoSingleton<EventManager>.Instance.Tick -= OnTick;
            MonoSingleton<EventManager>.Instance.RoadPlaced -= OnRoadPlaced;
            MonoSingleton<EventManager>.Instance.RoadDeleted -= OnRoadDeleted;
            MonoSingleton<EventManager>.Instance.WorkerArrivesAtBuilding -= WorkerArrivedAtBuilding;
            MonoSingleton<EventManager>.Instance.NewRouteRequested -= OnNewRouteRequested;

            MonoSingleton<EventManager>.Instance.BuildingPlaced -= OnBuildingPlaced;

            MonoSingleton<EventManager>.Instance.BuildingMoved -= OnBuildingMoved;
            MonoSingleton<EventManager>.Instance.BuildingDeleted -= OnBuildingDeleted;
            
            MonoSingleton<DayNightManager>.Instance.DayChanged -= OnDayChanged;
        }

        /// <summary>
        /// Removes only the arrival handler; for standard C# events, removing a handler that is no
        /// longer attached has no effect, so this can run alongside OnDestroy.
        /// </summary>
        public void Dispose()
        {
            MonoSingleton<EventManager>.Instance.WorkerArrivesAtBuilding -= WorkerArrivedAtBuilding;
        }

        /// <summary>
        /// Snapshots each worker into a preset. Missing route, building and recreation area
        /// references are stored as Guid.Empty, and missing targets as an empty list, so OnLoad
        /// always gets values.
        /// </summary>
        public object OnSave()
        {
            return Workers.Values.Select(x => new WorkerControllerPreset(
                x.Id,
                x.gameObject.transform.position,
                x.Route?.Id ?? Guid.Empty,
                x.CurrentRouteStepIndex,
                x.acceptedRouteStep,
                x.firstDeparture,
                x.targets?.Select(target => target.Id).ToList() ?? new List<Guid>(),
                x.assginedToBuilding != null ? x.assginedToBuilding._id : Guid.Empty,
                x.currentBuilding != null ? x.currentBuilding._id : Guid.Empty,
                x.promisedToWork,
                x.targetRecreationArea?.Id ?? Guid.Empty,
                x.attributes,
                x.Inventory.GetAsList())).ToList();
        }

        /// <summary>
        /// Rebuilds workers from a save by hiring each one at its saved position with its saved
        /// model and gender, then restoring its state from the preset and the saved routes.
        /// </summary>
        public void OnLoad(SaveData saveData)
        {

                    Workers.Clear();
                    foreach (var worker in saveData.workers)
                    {
                        var newWorker = HireWorker(worker.Position, worker.Attributes.WorkerModel, worker.Attributes.gender)
                            .GetComponent<WorkerController>();

                        // Any entry held under the id the new worker was created with is removed,
                        // so the worker is stored only under its saved id, which other saved
                        // references point to.
                        var workerFakeId = newWorker.Id;
                        Workers.Remove(workerFakeId);
                        newWorker.OnLoad(worker, saveData.routes);
                        Workers[worker.ID] = newWorker;
                    }
        }

        /**
         * Returning max possible workers based on the amount of Recreation areas
         */
        public int GetMaxWorkers()
        {
            return MonoSingleton<RecreationAreaManager>.Instance.GetRecreationAreaCount() * WorkersPerRecreationArea;
        }

        /// <summary>
        /// Hires one worker if the cap allows and the gold can be taken, and places it in a
        /// recreation area that has room. Without an area argument, the area with the fewest
        /// workers is used.
        /// </summary>
        internal void TryHireWorker(RecreationArea recreationArea = null)
        {
            // Cap check: e.g. 2 recreation areas × 25 gives 50, so a 51st hire is refused with the
            // "no space" toast.
            if (GetHiredWorkers() + 1 <= GetMaxWorkers())
            {
                // A true result from RemoveGold means the price was paid; false shows the
                // not-enough-gold toast instead.
                if (GoldHelper.RemoveGold(workerPrice))
                {
                    if (recreationArea == null)
                    {
                        recreationArea = MonoSingleton<RecreationAreaManager>.Instance
                            .GetRecreationAreaWithLeastWorkers().Item2;
                    }


                    // first come first serve if size doesnt match
                    if (recreationArea.arrivedWorkers.Count >= WorkersPerRecreationArea)
                    {
                        recreationArea = MonoSingleton<RecreationAreaManager>.Instance
                            .GetRecreationAreaWithLeastWorkers().Item2;
                    }

                    // The worker spawns at the area's position and is handed to the area right
                    // away, without walking there.
                    var newWorker = HireWorker(recreationArea.transform.position).GetComponent<WorkerController>();
                    recreationArea.WorkerArrivesAtBuilding(newWorker);

                    MonoSingleton<MilestoneManager>.Instance.ProcessWorkerMilestones();
                    // A new worker may fill a building still waiting for staff.
                    TryAndAssignWorkersToRequiredBuildings();
                    MonoSingleton<GlobalResourceManager>.Instance.ui.UpdateVisuals();
                }
                else
                {
                    ToastManager.Instance.ShowToast(ToastType.DANGER,
                        LocalisationSystem.GetLocalisedValue("toast_error_notenoughgoldforworker"));
                }
            }
            else
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER,
                    LocalisationSystem.GetLocalisedValue("toast_error_nospaceinrecreationarea"));
            }
        }

        /// <summary>
        /// Hired count times daily wage; OnDayChanged pays this amount.
        /// </summary>
        public int TotalWagesToPay => GetHiredWorkers() * workerDayWage;

        public int GetHiredWorkers()
        {
            return Workers.Count;
        }
    
        public (int available,int total) GetWorkers()
        {
            return (GetAvailableWorkers(), GetHiredWorkers());
        }

        /// <summary>
        /// Stops every worker on the route and marks the route deleted; returning early on null or
        /// an already deleted route makes repeat calls harmless.
        /// </summary>
        public void DeleteRoute(Route route, bool force = false)
        {
            if (route == null || route.Deleted) return;
            
            MonoSingleton<RouteManager>.Instance.DeletePausedRoute(route);
            
            foreach (var worker in Workers.Values.Where(x => x.Route != null && x.Route.Equals(route)))
            {
                // Forced deletion, used when a building on the route is removed, detaches and
                // boots the worker at once.
                if (force)
                {
                    worker.Route = null;
                    worker.BootWorker();
                    WorkerAssignmentChanged?.Invoke(this, GetWorkers());
                }
                else
                {
                    // Otherwise the worker keeps its route until it next arrives somewhere; the
                    // arrival handler then boots it, and the route's assigned count is lowered
                    // now.
                    worker.finishingRouteAfterBeingFired = true;
                    route.AssignedWorkers--;
                }
            }

            route.Deleted = true;

            ToastManager.Instance.ShowToast(ToastType.INFO,LocalisationSystem.GetLocalisedValue("toast_info_thisroutewasdeleted") + route.Name);
        }

        /**
         * Returns workers that are not assigned to a route and are not boarded at a house.
         */
        public int GetAvailableWorkers()
        {
            return Workers.Values.Count(w => w.IsAvailable());
        }

        /// <summary>
        /// Routes of workers not flagged to leave, each listed once; a route held only by departing
        /// workers is left out, so OnSaveRoutes does not save it.
        /// </summary>
        public IEnumerable<Route> GetAllActiveRoutes()
        {
            return Workers.Values.Where(x => x.Route != null && !x.finishingRouteAfterBeingFired).Select(x => x.Route).Distinct();
        }

        /// <summary>
        /// Core arrival logic for a worker reaching any building: it scores the step just finished,
        /// unloads, checks for leftovers, picks up the next item, then raises the departure event.
        /// The indexer throws if the event id is not a known worker.
        /// </summary>
        private void WorkerArrivedAtBuilding(object sender, WorkerBuildingInteractionBuildingEventArgs e)
        {
            var worker = Workers[e.Id];
            var building = e.GridObject.Instance.GetComponent<BaseBuilding>();
            
            MonoSingleton<ItemStatsManager>.Instance.WorkerVisitedBuilding(building._id);

            // Home buildings end the trip: the worker drops its targets, joins the building,
            // clears the departing flag and loses any carried items.
            if (building is RecreationArea ||
                building == worker.assginedToBuilding)
            {
                // if this is its assigned home or a recreation arean, stop
                worker.ResetTargets();
                building.WorkerArrivesAtBuilding(worker);
                worker.finishingRouteAfterBeingFired = false;

                // clean up any items the worker might be holding
                // should never happen but you never know
                worker.Inventory.Clear();
                
                WorkerAttributeUI.Instance.CloseUI(worker.Id);
                return;
            }

            // A worker with no route has no next step, so it is sent home.
            if (worker.Route == null)
            {
                worker.BootWorker();
                WorkerAssignmentChanged?.Invoke(this, GetWorkers());
                return;
            }

            // Determine if we did something 
            if (!worker.firstDeparture)
            {
                if (worker.acceptedRouteStep || worker.GetLastRouteStep().ItemToCarry.IsSpecificItemType((EnumBase)SpecificItemType.NoItem))
                {
                    var routeStepResult = RouteStepResult.Success;
                    var lastRouteStep = worker.GetLastRouteStep();
                    
                    // Only one of the failure branches below can run. GetNewRouteStepResult keeps
                    // the first failure if more are added.
                    if (lastRouteStep.ItemToCarry.IsSpecificItemType((EnumBase)(SpecificItemType.NoItem)))
                    {
                        // You got there and had an item you should not have
                        if (worker.Inventory.HasItems())
                        {
                            // Only update RouteStepResult if it wasn't by another step
                            routeStepResult = GetNewRouteStepResult(routeStepResult, RouteStepResult.FailedExpectedNoItem);
                        }
                    }
                    else if (worker.Inventory.IsEmpty())
                    {
                        routeStepResult = GetNewRouteStepResult(routeStepResult, RouteStepResult.FailedExpectedItem);
                    }
                    else if (!worker.Inventory.HasResource(lastRouteStep.ItemToCarry,
                                 lastRouteStep.ItemToCarry.MaterialItemTypeIds.FirstOrDefault() == (EnumBase)MaterialItemType.None, true)
                            )
                    {
                        routeStepResult = GetNewRouteStepResult(routeStepResult, RouteStepResult.FailedIncorrectItem);
                    }
                    
                    lastRouteStep.RouteStepPerformed(worker.Route, routeStepResult);
                }
            }

            var market = building as MarketPlace;

            // A market only sells the carried goods if the route allows it; whatever is not sold
            // stays for the unloading below.
            if (market != null && worker.Route.AllowSellItemsAtMarketPlace)
            {
                market.Sell(worker.Inventory);
            }

            // Processing arriving items and heat sources
            if (worker.Inventory.HasItems() && building.SelectedAcceptedInputs != null && building.SelectedAcceptedInputs.Any())
            {
                // Try to move items into fuel buffer that are possible heat source
                var input = worker.Inventory.GetAsList().FirstOrDefault();
                // Each loop pass moves one unit of the first inventory item and then re-reads the
                // first item. A loop ends as soon as the first item cannot be moved, even if later
                // items could.
                while (input != null 
                       && input.InnerResource.IsPossibleHeatSource
                       && building.HeatSourceSupport 
                       && building.GetFuelBuffer().HasRoom()
                       && building.GetFuelBuffer().FitsInInventory(new ResourceRequirement(input.InnerResource, 1)))
                {
                    worker.Inventory.MoveItemTo(building.GetFuelBuffer(), new ResourceRequirement(input.InnerResource, 1));
                    building.CurrentHeatSourceChanged();
                    input = worker.Inventory.GetAsList().FirstOrDefault();
                }

                // Try to move items into input buffer that are selected inputs and match the items in the worker's inventory
                input = worker.Inventory.GetAsList().FirstOrDefault();
                // The last condition caps each item in the input buffer at MaxPerStack times the
                // number of selected inputs it matches. e.g. MaxPerStack 10 with two matching
                // selections allows 20. A combined selection matches on item type and on material
                // when the item has one; any other selection needs the exact specific type.
                while (input != null 
                       && building.GetInputBuffer().HasRoom()
                       && building.SelectedAcceptedInputs.Any(x => worker.Inventory.HasResource(x, false, true))
                       && building.GetInputBuffer().FitsInInventory(new ResourceRequirement(input.InnerResource, 1))
                       && building.GetInputBuffer().GetCount(input.InnerResource, true) < building.GetInputBuffer().MaxPerStack * building.SelectedAcceptedInputs.Count(x => x.Combined ? input.InnerResource.ItemTypeId == x.ItemTypeId &&
                           (input.InnerResource.MaterialItemTypeIds.FirstOrDefault() == (EnumBase)MaterialItemType.None || input.InnerResource.MaterialItemTypeIds.FirstOrDefault() == x.MaterialItemTypeIds.FirstOrDefault()) : input.InnerResource.SpecificItemTypeId == x.SpecificItemTypeId)
                      )
                {                   
                    // Worker moves input to input buffer after handling fuel
                    worker.Inventory.MoveItemTo(building.GetInputBuffer(), new ResourceRequirement(input.InnerResource, 1));
                    input = worker.Inventory.GetAsList().FirstOrDefault();
                }
            }
            else if (worker.Inventory.HasItems())
            {
                // Try to move items into fuel buffer that are possible heat source
                var item = worker.Inventory.GetAsList().FirstOrDefault();
                while (item != null 
                       && item.InnerResource.IsPossibleHeatSource
                       && building.HeatSourceSupport 
                       && building.GetFuelBuffer().HasRoom()
                       && building.GetFuelBuffer().FitsInInventory(new ResourceRequirement(item.InnerResource,1)))
                {
                    worker.Inventory.MoveItemTo(building.GetFuelBuffer(), new ResourceRequirement(item.InnerResource,1));
                    building.CurrentHeatSourceChanged();
                    item = worker.Inventory.GetAsList().FirstOrDefault();
                }

                // Try to move items into input buffer
                item = worker.Inventory.GetAsList().FirstOrDefault();
                while( item != null && building.GetInputBuffer().HasRoom()
                                    && building.GetInputBuffer().FitsInInventory(new ResourceRequirement(item.InnerResource,1)))
                {
                    // Worker moves input to input buffer after handling fuel
                    worker.Inventory.MoveItemTo(building.GetInputBuffer(), new ResourceRequirement(item.InnerResource,1));
                    item = worker.Inventory.GetAsList().FirstOrDefault();
                }
            }

            // Items still carried mean the building had no room for them. A step that scored
            // Success is downgraded, and an earlier failure is kept.
            if (worker.Inventory.HasItems())
            {
                var step = worker.GetLastRouteStep();
                if (step.LastRouteStepResult == RouteStepResult.Success)
                {
                    step.RouteStepPerformed(worker.Route, RouteStepResult.FailedNoPlaceForItem);
                }
            }

            // The acceptance flag covers one leg only; it is set again below if the worker picks
            // something up here.
            worker.acceptedRouteStep = false;

            // Routes set to void items throw away anything left after unloading rather than
            // carrying it on.
            if (worker.Route.VoidItemEachStep && worker.Inventory.HasItems()) worker.Inventory.Clear();

            /**
             * If worker has reached arrived at this building and this is the last time it will arrive, then head back to the recreation area.
             * This won't handle it if the worker is going to be fired however.
             */
            if (!worker.HandleLimitedRunsAndRoutePause() && !worker.finishingRouteAfterBeingFired)
            {
                
                // Picking up needs the current step to still have runs left, room in the
                // inventory, and the step to point at this building.
                var routeStep = worker.GetCurrentRouteStep();
                if (routeStep.StillHasToDoStep(worker.Route.AmountOfRuns) && worker.Inventory.HasRoom())
                {
                    // Worker goes to pickup something after going to input
                    
                    if (routeStep.BuildingId.Equals(building._id))
                    {
                        if (IsWildCard(routeStep))
                        {
                            ProcessWildCard(building, routeStep, worker);
                        }
                        else if (routeStep.ItemToCarry != null)
                        {
                            // Takes one unit; the two flags let the buffer match any material when
                            // the item has none, and check components only when the item has some.
                            building.GetOutputBuffer().MoveItemTo(worker.Inventory,
                                new ResourceRequirement(routeStep.ItemToCarry, 1), routeStep.ItemToCarry.MaterialItemTypeIds.FirstOrDefault() == (EnumBase)MaterialItemType.None, !routeStep.ItemToCarry.Components.Any());
                        }

                        // Only an actual pickup marks the step as accepted, which makes the next
                        // arrival score it.
                        if (worker.Inventory.HasItems()) routeStep.RouteStepAccepted(worker);
                    }
                }
            }
            else
            {
                worker.UpdateRouteStep();
                worker.BootWorker();
                WorkerAssignmentChanged?.Invoke(this, GetWorkers());
            }

            // Independent of  Route Perform Steps
            // just always update the route step
            worker.UpdateRouteStep();
            
            MonoSingleton<EventManager>.Instance.CallWorkerDepartsFromBuildingEvent(e.Id, e.GridObject);
        }

        /// <summary>
        /// Keeps the first failure recorded. e.g. (Success, FailedExpectedItem) gives
        /// FailedExpectedItem, while (FailedExpectedItem, FailedIncorrectItem) still gives
        /// FailedExpectedItem.
        /// </summary>
        private RouteStepResult GetNewRouteStepResult(RouteStepResult oldResult, RouteStepResult newResult)
        {
            // If RouteStepResult wasn't edited, return the new value
            if (oldResult == RouteStepResult.Success)
            {
                return newResult;
            }
            return oldResult;
        }

        /// <summary>
        /// Worker retrieval method, please use this when possible
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public WorkerController GetWorkerById(Guid id)
        {
            if (!Workers.ContainsKey(id)) return null;
            return Workers[id];
        }

        /// <summary>
        /// Finds a real item for a wildcard step in the building's output buffer and moves one unit
        /// to the worker. If nothing matches, res stays null and nothing moves.
        /// </summary>
        private void ProcessWildCard(BaseBuilding building, RouteStep routeStep, WorkerController worker)
        {
            ResourceBase res;
            long specificItemTypeId = routeStep.ItemToCarry.SpecificItemTypeId;
            if (specificItemTypeId == (EnumBase)SpecificItemType.WildCardAnyMaterial)
            {
                // Find an item without components
                res = building.GetOutputBuffer().GetAsList().FirstOrDefault(x => !x.InnerResource.Components.Any())?.InnerResource;
            }
            else if (specificItemTypeId == (EnumBase)SpecificItemType.WildCardAnyHeatSource)
            {
                // Find an item that can be used as heat source
                res = building.GetOutputBuffer().GetAsList().FirstOrDefault(x => x.InnerResource.IsPossibleHeatSource)?.InnerResource;
            }
            else if (specificItemTypeId == (EnumBase)SpecificItemType.WildCardAnyFinishedItem)
            {
                // Find an item with components
                res = building.GetOutputBuffer().GetAsList().FirstOrDefault(x => x.InnerResource.Components.Any())?.InnerResource;
            }
            else if (specificItemTypeId == (EnumBase)SpecificItemType.WildCardAnyValidItem)
            {
                // targets[1] is taken as the next building on the worker's path, and its selected
                // inputs decide what counts as valid.
                var nextBuilding = worker.targets[1].Instance.GetComponent<BaseBuilding>();
                if (nextBuilding.SelectedAcceptedInputs != null && nextBuilding.SelectedAcceptedInputs.Any())
                {
                    // Put the item that is selected and contained in the current building
                    res = building.GetOutputBuffer().GetAsList().Select(y => y.InnerResource).Intersect(nextBuilding.SelectedAcceptedInputs.Select(x => x)).FirstOrDefault(); 
                }
                else
                {
                    // Take whatever the building has
                    res = building.GetOutputBuffer().GetAsList().FirstOrDefault()?.InnerResource;
                }
            }
            else
            {
                // NoItem steps, and any type not covered above, move the NoItem resource.
                res = ResourceBase.NoItem;
            }

            if (res != null)
            {
                building.GetOutputBuffer().MoveItemTo(worker.Inventory, new ResourceRequirement(res,1));
            }
        }

        /// <summary>
        /// Null-safe; a step or item that is missing counts as not a wildcard.
        /// </summary>
        private bool IsWildCard(RouteStep routeStep)
        {
            return routeStep?.ItemToCarry != null && _allWildCardTypes.Contains(routeStep.ItemToCarry.SpecificItemTypeId);
        }

        /// <summary>
        /// Brings a route's worker count to its AssignedWorkers value. A new route gets that many
        /// workers; an existing one is grown or shrunk to match.
        /// </summary>
        private void OnNewRouteRequested(object sender, NewRouteRequestedArgs e)
        {
            if (Workers.Values.Any(x=> x.Route != null && x.Route.Equals(e.Route)))
            {
                // route already created
                var currentAssignedToRoute = Workers.Values.Count(x => x.Route != null && x.Route.Equals(e.Route));

                if (e.Route.AssignedWorkers == currentAssignedToRoute)
                {
                    // all good.
                }
                else if(e.Route.AssignedWorkers < currentAssignedToRoute)
                {
                    // we need to remove some workers
                    Workers.Values.FirstOrDefault(x => e.Route.Equals(x.Route)).finishingRouteAfterBeingFired = true;
                }
                else if (e.Route.AssignedWorkers > currentAssignedToRoute)
                {
                    // we need to add some workers
                    for (int i = 0; i < e.Route.AssignedWorkers - currentAssignedToRoute; i++)
                    {
                        AssignWorkerToRoute(e.Route);
                    }
                }
            }
            else
            {
                for (var i = 0; i < e.Route.AssignedWorkers; i++)
                {
                    AssignWorkerToRoute(e.Route);
                }
            }
        }

        /// <summary>
        /// Promises the nearest worker to the building; PromisedWorkers counts it toward the
        /// staffing need before it arrives. With no worker free, the building waits for a later
        /// pass.
        /// </summary>
        private void AssignWorkerToBuilding(BaseBuilding building)
        {
            var worker = GetNearestAvailableWorker(new List<Guid>() { building._id });
            if (worker == null)
            {
                // No worker was available.
                return;
            }

            worker.promisedToWork = true;
            building.PromisedWorkers++;

            _promisedWorkersToSendOut.Enqueue(new WorkerPromise(worker, building));
            
            WorkerAssignmentChanged?.Invoke(this, GetWorkers());
        }
        
        /// <summary>
        /// Promises a worker for a route. The step buildings are passed in step order, so the first
        /// step's building sets the distance used to choose the worker.
        /// </summary>
        private void AssignWorkerToRoute(Route route)
        {
            var buildingIds = route.Steps.Select(step => step.BuildingId).ToList();

            var worker = GetNearestAvailableWorker(buildingIds);
            if (worker == null)
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystemExtensions.Translate("toast_error_wasunabletoassignworkertoroute"));
                return;
            }

            worker.promisedToWork = true;

            _promisedWorkersToSendOut.Enqueue(new WorkerPromise(worker, null, route));

            WorkerAssignmentChanged?.Invoke(this, GetWorkers());
            MonoSingleton<GlobalResourceManager>.Instance.ui.UpdateVisuals();
        }

        /// <summary>
        /// Chooses between the nearest free walking worker that can reach all the buildings and a
        /// worker from the best recreation area. The one closer to the first building wins, and a
        /// tie goes to the walker.
        /// </summary>
        private WorkerController GetNearestAvailableWorker(List<Guid> buildingIds)
        {
            // With no buildings there is no position to measure from, so no worker is chosen.
            if (!buildingIds.Any()) return null;

            var orderedBuildingGridObjects = buildingIds.Select(id => gridBuilder.GetBuildingGridObjectForId(id)).ToList();

            var firstBuildingPosition = orderedBuildingGridObjects.First().Instance.transform.position;

            var buildingLocations = orderedBuildingGridObjects.Select(building => 
            {
                var heightBuilding =
                    WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, building.StartX,
                        building.StartZ);
                var s = new BuildingLocation(building.StartX, building.StartZ, building.Width,
                    building.Height, heightBuilding);
                return s;
            }).ToList();

            // Candidates are sorted by straight-line distance, and the first one with a path to
            // every building location is taken.
            var fastestWalkerToFirstBuildingInList = Workers.Values
                .Where(w => w.IsAvailable() && w.currentBuilding == null)
                .OrderBy(w => Vector3.Distance(firstBuildingPosition, w.transform.position))
                .FirstOrDefault(x => x.CanPathToBuildings(buildingLocations));

            var nearestFreeRecreationArea = MonoSingleton<RecreationAreaManager>.Instance
                .GetNearestAvailableRecreationAreaForBuildings(firstBuildingPosition, buildingLocations);

            var workerFroMRecreationArea =
                MonoSingleton<RecreationAreaManager>.Instance.AssignWorkerFromRecreationArea(nearestFreeRecreationArea);

            if (fastestWalkerToFirstBuildingInList == null && workerFroMRecreationArea == null)
            {
                // no one was free.
                return null;
            }

            // 99999 stands in for a missing candidate, so the other one wins the comparison.
            var distanceToFreeWorker =
                fastestWalkerToFirstBuildingInList != null
                    ? Vector3.Distance(firstBuildingPosition, fastestWalkerToFirstBuildingInList.transform.position)
                    : 99999f;
            var distanceToFreeWorkerAtRecreationArea =
                workerFroMRecreationArea != null
                    ? Vector3.Distance(firstBuildingPosition, workerFroMRecreationArea.transform.position) 
                    : 99999f;

            return distanceToFreeWorker <= distanceToFreeWorkerAtRecreationArea ? fastestWalkerToFirstBuildingInList : workerFroMRecreationArea;
        }

        public void AddWorker(WorkerController workerController)
        {
            Workers.Add(workerController.Id,workerController);
        }
        
        /// <summary>
        /// Spawns a worker from the template and gives it a model. A given model number reuses that
        /// model for the given gender, and a missing number makes the dictionary lookup throw.
        /// </summary>
        public GameObject HireWorker(Vector3 spawnPos, int workerModel = -1, GenderType gender = GenderType.Male)
        {

            GameObject workerObject = Instantiate(workerTemplate, spawnPos, Quaternion.identity);
            var worker = workerObject.GetComponent<WorkerController>();

            if (workerModel != -1)
            {
                // Load established worker's model and colors if available
                GameObject modelToLoad = gender == GenderType.Male
                    ? MaleWorkerModels[workerModel]
                    : FemaleWorkerModels[workerModel];
                worker.LoadWorkerModel(workerModel, modelToLoad);
            }
            else
            {
                // Otherwise, load random model and colors
                if (worker.attributes.gender is GenderType.Male)
                {
                    var newModel = MaleWorkerModels.ElementAt(Random.Range(0, MaleWorkerModels.Count));
                    worker.LoadWorkerModel(newModel.Key, newModel.Value);
                }
                else
                {
                    var newModel = FemaleWorkerModels.ElementAt(Random.Range(0, FemaleWorkerModels.Count));
                    worker.LoadWorkerModel(newModel.Key, newModel.Value);
                }
            }

            WorkerAssignmentChanged?.Invoke(this, GetWorkers());
            MonoSingleton<GlobalResourceManager>.Instance.ui.UpdateVisuals();
            
            return workerObject;
            
        }
        
        /// <summary>
        /// Spawns count workers at one position, each with a random model.
        /// </summary>
        public List<GameObject> HireWorker(int count, Vector3 spawnPos)
        {
            List<GameObject> workers = new List<GameObject>();
        
            for (var i = 0; i < count; i++)
            {
                workers.Add(HireWorker(spawnPos));
            }
        
            return workers;
        }
    
        /// <summary>
        /// Fires the last worker to arrive in the area, or in the area with the most available
        /// workers if this one is empty, after checking that at least one worker is available.
        /// </summary>
        public void FireWorker(RecreationArea recreationArea)
        {
            if (GetAvailableWorkers() == 0)
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_noworkertofireallassigned"));
                return;
            }
            
            // workers can be on route.
            if (!recreationArea.arrivedWorkers.Any())
            {
                // Fire from largest
                recreationArea = MonoSingleton<RecreationAreaManager>.Instance.GetRecreationAreaWithMostAvailableWorkers().Item2;
            }
            var worker = recreationArea.arrivedWorkers.Last();

            if (worker == null)
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER, LocalisationSystem.GetLocalisedValue("toast_error_noworkertofireallassigned"));
                return;
            }

            // The worker's building drops its reference before the object is destroyed.
            if (worker.currentBuilding != null)
            {
                // Remove the reference from the building
                worker.currentBuilding.WorkerDepartsFromBuilding(worker);
            }
            
            Destroy(worker.gameObject);
            Workers.Remove(worker.Id);
            
            WorkerAssignmentChanged?.Invoke(this, GetWorkers());
            MonoSingleton<GlobalResourceManager>.Instance.ui.UpdateVisuals();
        }
    
        /// <summary>
        /// Ignores unknown ids.
        /// </summary>
        public void BootWorker(Guid workerId)
        {
            if (!Workers.ContainsKey(workerId)) return;
            
            Workers[workerId].BootWorker();
        }

        /// <summary>
        /// Routes to save. Gets distinct routes across all active workers.
        /// </summary>
        /// <returns></returns>
        public object OnSaveRoutes()
        {
            return GetAllActiveRoutes().ToList();
        }

        /// <summary>
        /// Order per tick: clear stale path caches, run any requested assignment pass, then send
        /// out one promised worker, so promises made this tick use fresh caches.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            HandleClearingCaches();

            if (TryToAssignWorkersNextTick)
            {
                TryToAssignWorkersNextTick = false;
                TryAndAssignWorkersToRequiredBuildings();
            }

            HandleSendingWorkersOut();
        }

        /// <summary>
        /// Sends out one promise per tick, e.g. three queued promises go out over three ticks. A
        /// promise without a building is for a route.
        /// </summary>
        private void HandleSendingWorkersOut()
        {
            if (_promisedWorkersToSendOut.Count == 0) return;

            var promise = _promisedWorkersToSendOut.Dequeue();

            if (promise.Building != null)
            {
                promise.Worker.SetAssignedBuilding(promise.Building);
            }
            else
            {
                promise.Worker.SetRoute(promise.Route);
            }

            // Clears the promise now that the worker has a real building or route.
            promise.Worker.promisedToWork = false;

            // Parenting the worker to make things cleaner
            promise.Worker.transform.SetParent(workerParentCollection);
        }

        private void OnRoadPlaced(object o, EventArgs eventArgs)
        {
            _roadsPlaced = true;
        }

        private void OnRoadDeleted(object o, RoadDeletedEventArgs eventArgs)
        {
            _roadsDeleted.Add(new int2(eventArgs.X, eventArgs.Z));
        }

        /// <summary>
        /// Buildings that need no staff are never tracked. Adding the same grid object twice makes
        /// Dictionary.Add throw.
        /// </summary>
        private void OnBuildingPlaced(object sender, BuildingPlacedEventArgs e)
        {            
            if (e.Building.workersRequired == 0) return;

            _buildingsRequestingWorkers.Add(e.GridObject, e.Building);
            TryAndAssignWorkersToRequiredBuildings();
        }

        private void OnBuildingMoved(object o, BuildingMovedEventArgs e)
        {
            // The moved building's cached paths no longer match its position; reassigning lets its
            // staff be chosen again for the new spot.
            SharedSpacePathFinder.RemoveBuildingFromCache(e.GridObject);

            TryAndAssignWorkersToRequiredBuildings();
        }

        /// <summary>
        /// Releases the building's workers, stops tracking it, clears its cached paths and
        /// force-deletes every route that visits it, so those workers are sent home at once.
        /// </summary>
        private void OnBuildingDeleted(object sender, BuildingDeletedEventArgs e)
        {
            // Release all workers that are waiting for this building
            // also return the workers if they are still at the building
            e.GridObject.Instance.GetComponent<BaseBuilding>().ReleaseWorkers();
            _buildingsRequestingWorkers.Remove(e.GridObject);

            SharedSpacePathFinder.RemoveBuildingFromCache(e.GridObject);

            // if a building is deleted, all routes with that building should be deleted
            var deleteRoutes = Workers.Values
                .Where(w => w.Route != null)
                .Select(w => w.Route)
                .Distinct()
                .Where(r => r.Steps.Any(x => x.BuildingId == e.GridObject.Id))
                .ToList();

            foreach (var route in deleteRoutes)
            {
                DeleteRoute(route, true);
            }

            WorkerAssignmentChanged?.Invoke(this, GetWorkers());
        }

        /// <summary>
        /// Runs once per tick: one invalid-route clear for any road placement, and one valid-route
        /// clear covering all deleted cells.
        /// </summary>
        private void HandleClearingCaches()
        {
            if (_roadsPlaced)
            {
                SharedSpacePathFinder.ClearCacheForInvalidRoutes();
                _roadsPlaced = false;
            }

            if(_roadsDeleted.Any())
            {
                // We could potentially also use ClearCache if more users are seeing longer frame rate drops 
                // This is really only an issue if waypoints change, since the scene graph is cached already 
                // and forced to recalculate whenever new nodes are added.
                SharedSpacePathFinder.ClearCacheForValidRoutes(_roadsDeleted);         
                _roadsDeleted.Clear();
            }
        }
        
        /// <summary>
        /// Assigns workers to every tracked building that still needs them. It stops early when
        /// none are available.
        /// </summary>
        public void TryAndAssignWorkersToRequiredBuildings()
        {
            // this is mildly problematic since we might be trying to assign workers multile times quickly, asking for workers before we've assigned them before.
            // but for the most part it's letting us assign the workers

            if (GetAvailableWorkers() == 0) return;

            var buildingsNeedingWorkers = _buildingsRequestingWorkers.Values.Where(building => building.NeedsMoreWorkers);

            foreach (var building in buildingsNeedingWorkers)
            {
                // Arrived and promised workers both count, e.g. 4 required, 1 arrived and 1
                // promised gives 2 assignments. The count is fixed before the loop, even though
                // each assignment raises PromisedWorkers.
                var workersNeeded = building.workersRequired - (building.arrivedWorkers.Count + building.PromisedWorkers);

                for (var i = 0; i < workersNeeded; i++)
                {
                    AssignWorkerToBuilding(building);
                }
            }
        }

        /// <summary>
        /// Workers whose route has any step at the given building, including workers flagged to
        /// leave.
        /// </summary>
        internal List<WorkerController> GetWorkersOnRouteForBuilding(Guid buildingId)
        {
            return Workers.Values
                .Where(x => x.Route != null && x.Route.Steps.Select(a => a.BuildingId).Contains(buildingId)).ToList();
        }

        

        /// <summary>
        /// A queued assignment. Callers here set either Building or Route, never both, and
        /// HandleSendingWorkersOut treats a null Building as a route promise.
        /// </summary>
        private struct WorkerPromise
        {
            public WorkerController Worker;
            public BaseBuilding Building;
            public Route Route;

            public WorkerPromise(WorkerController worker, BaseBuilding building = null, Route route = null)
            {
                Worker = worker;
                Building = building;
                this.Route = route;
            }
        }
    }
}
