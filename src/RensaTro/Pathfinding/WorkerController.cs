/*
 * Drives one worker on a tick-based grid. Each tick it checks whether the worker is stuck, then
 * whether it stands beside its first target; otherwise it takes the next cell of the unit's
 * planned path and animates the move over one tick. Targets come from a route's steps, an assigned
 * building or a recreation area, and are set through SetTargets, which records the building being
 * left and calls RecalibrateAndPlan to hand start and goal footprints to the shared unit planner.
 * The targets list works as a rotating queue whose head is the current goal. Departure,
 * road-deletion and building-move events clear the cached path so the next plan reflects the
 * change.
 */
using RensaTro.Buildings;
using RensaTro.dto;
using RensaTro.Enums;
using RensaTro.GridMap.Scripts;
using static RensaTro.GridMap.Scripts.GridBuilder;
using RensaTro.Utils;
using Events;
using Pathfinding;
using Pathfinding.CooperativePathfinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;

namespace RensaTro.Pathfinding
{
    public class WorkerController : MonoBehaviour
    {
        /// <summary>
        /// Created fresh in Awake and replaced by the saved ID in OnLoad; event handlers compare
        /// against it to pick out events meant for this worker.
        /// </summary>
        public System.Guid Id;
        /// <summary>
        /// Ordered queue of goals: the first entry is where the worker is heading, and
        /// OnWorkerDepartsFromBuilding moves it to the back once the worker leaves it.
        /// </summary>
        public List<GridObject> targets = new List<GridObject>();
        public BaseBuilding assginedToBuilding;

        public BaseBuilding currentBuilding;

        public bool promisedToWork = false;

        [SerializeField]
        public InventoryVisualizer floatingInventoryVisualizer;
        [SerializeField]
        private GameObject patienceVisualization;
        public ParticleSystem LandingParticle;

        public Coroutine currentCoroutine;

        [SerializeField]
        private RuntimeAnimatorController templateAnimatorController;
        [SerializeField]
        private Avatar templateAvatar;

        public Animator animator;

        // Values for figuring out if worker is stuck
        private Vector3 _lastPosition;
        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        private GridObject _lastTarget;
        private int _howLongStuckAtPosition = 0;

        // Used to distinguish between recreation area and targets
        private GridObject _departingFromThisGridObject;

        /// <summary>
        /// Looked up by tag in Awake; used for building lookups by ID and road lookups during jump
        /// animations.
        /// </summary>
        private GridBuilder _gridBuilder;
        private AudioSource _landingAudioSource;

        [System.NonSerialized]
        [HideInInspector]
        public WorkerAttributes attributes;
        /// <summary>
        /// Set when a route is cleared without ignoreRouteFinish; it lets the worker keep its
        /// current targets, and SetTargets clears it again.
        /// </summary>
        public bool finishingRouteAfterBeingFired { get; set; }

        [SerializeField]
        public ResourceManager Inventory;

        //Pathfinding
        private bool requestedPath;
        public GridObject targetRecreationArea;
        public GameObject Model { get; set; }
        private float timePerTick;
        private Unit unit;
        // Route

        public Route Route;

        /// <summary>
        /// Counts down by one per tick and blocks arrival while above zero, so that a fresh route
        /// or route step can't register arrival at once.
        /// </summary>
        public int tickPenaltyForRoute = 0;
        private const int TICK_PENALTY_FOR_ROUTE_MAX = 3;

        /// <summary>
        /// Index into Route.Steps; UpdateRouteStep wraps it back to 0 past the last step.
        /// </summary>
        public int CurrentRouteStepIndex = 0;
        /// <summary>
        /// Copy of CurrentRouteStepIndex from the previous tick; a change between ticks resets the
        /// stuck counter.
        /// </summary>
        private int _lastRouteStepIndex = 0;

        public bool acceptedRouteStep = false;
        public bool firstDeparture = false;

        /// <summary>
        /// Idle means nothing promised, no route, and neither assigned to nor standing in anything
        /// other than a recreation area; null counts as idle for both building fields.
        /// </summary>
        public bool IsAvailable()
        {
            return !promisedToWork && Route == null
                && (assginedToBuilding == null || assginedToBuilding is RecreationArea)
                && (currentBuilding == null || currentBuilding is RecreationArea);
        }

        public void RemoveFromPathfinding()
        {
            MonoSingleton<SpaceTimePathFinder>.Instance.RemoveUnitFromSpaceTimeMap(unit);
        }

        void Awake()
        {
            // Overwritten by OnLoad for saved workers.
            Id = System.Guid.NewGuid();
            Inventory = new ResourceManager(false, 1, 1);
            attributes = new WorkerAttributes(true);
            name = attributes.lastName.ToString();
            patienceVisualization.SetActive(false);

            if (targets == null)
            {
                targets = new List<GridObject>();
            }

            if (unit == null)
            {
                unit = new Unit(this);
            }

            // Registration here is undone in OnDestroy; every event subscription below has a
            // matching unsubscribe there, which keeps destroyed workers from receiving ticks.
            MonoSingleton<UnitController>.Instance.AddUnit(unit);
            MonoSingleton<WorkerManager>.Instance.AddWorker(this);

            MonoSingleton<EventManager>.Instance.Tick += OnTick;
            MonoSingleton<EventManager>.Instance.WorkerDepartsFromBuilding += OnWorkerDepartsFromBuilding;
            MonoSingleton<EventManager>.Instance.RoadDeleted += OnRoadDeleted;
            MonoSingleton<EventManager>.Instance.BuildingMoved += OnBuildingMoved;

            _gridBuilder = GameObject.FindGameObjectWithTag("GridBuilder").GetComponent<GridBuilder>();
            _landingAudioSource = GetComponent<AudioSource>();
        }

        /// <summary>
        /// Runs every frame, unlike OnTick, so the floating inventory and the patience icon keep
        /// facing the camera while the worker moves.
        /// </summary>
        void Update()
        {
            if (floatingInventoryVisualizer != null && floatingInventoryVisualizer.HasItemSlots())
            {
                floatingInventoryVisualizer.OrientItemSlotsToPlayer();
            }

            if (patienceVisualization != null && patienceVisualization.activeSelf)
            {
                patienceVisualization.transform.rotation = UnityEngine.Quaternion.LookRotation(Camera.main.transform.forward);
            }
        }

        void OnDestroy()
        {
            if(MonoSingleton<World>.Instance is not null)
            {
                MonoSingleton<World>.Instance.crowdManager.RemovePrefabInstance(Model.GetComponent<GPUInstancer.GPUInstancerPrefab>(), true);
            }
            // With no EventManager left, the rest of the cleanup is skipped, because each line
            // below goes through a singleton.
            if (MonoSingleton<EventManager>.Instance == null)
            {
                return;
            }

            MonoSingleton<UnitController>.Instance.RemoveUnit(unit);
            MonoSingleton<EventManager>.Instance.Tick -= OnTick;
            MonoSingleton<EventManager>.Instance.WorkerDepartsFromBuilding -= OnWorkerDepartsFromBuilding;
            MonoSingleton<EventManager>.Instance.RoadDeleted -= OnRoadDeleted;
            MonoSingleton<EventManager>.Instance.BuildingMoved -= OnBuildingMoved;
        }

        public GridObject CurrentTarget()
        {
            return targets.FirstOrDefault();
        }

        /// <summary>
        /// Tick flow: stuck check, penalty decay, early exits, arrival test, planning if needed,
        /// then one step. IsWalking is switched off here and turned back on by MoveOverSeconds only
        /// when a step actually starts.
        /// </summary>
        void OnTick(object sender, System.EventArgs e)
        {
            CheckIfStuck();
            animator.SetBool("IsWalking", false);
            timePerTick = MonoSingleton<TickManager>.Instance.TimePerTick;

            // The decrement runs before the arrival test. After SetRoute sets the penalty to 3,
            // the first tick leaves 2 and the second leaves 1, and both block arrival; the third
            // tick leaves 0, so arrival can fire.
            tickPenaltyForRoute = Math.Max(tickPenaltyForRoute - 1, 0);

            // A zero tick duration, waiting inside a building or an empty target list all stop the
            // worker for this tick.
            if (timePerTick <= 0 || unit.waitingAtBuilding || !targets.Any())
            {
                return;
            }

            GridObject target = targets.First();

            GridManager.GridBuilder.grid.GetXZ(gameObject.transform.position, out var x, out var z);

            // Arrival means the target occupies one of the four orthogonal neighbours of the
            // worker's cell; it is matched by Id rather than by reference.
            if (GetNearbyObjects(target, x, z).Any(gridObject => gridObject.Id == target.Id))
            {
                if (tickPenaltyForRoute > 0)
                {
                    return;
                }

                // Setting this before raising the event keeps later ticks from raising arrival
                // again until departure clears it.
                unit.waitingAtBuilding = true;
                MonoSingleton<EventManager>.Instance.CallWorkerArrivesAtBuildingEvent(Id, target);

                return;
            }

            // An empty path triggers a fresh plan. If planning still yields nothing, the worker
            // stays put and the stuck counter keeps growing.
            if (!unit.path.Any())
            {
                RecalibrateAndPlan();

                if (!unit.path.Any())
                {
                    return;
                }
            }
            (int2 currentPos, float2 visualPos) = unit.path.First();
            RotateWorkerToWalkingDirection(currentPos);

            // The move lasts exactly one tick. The step is removed right away, so the next tick
            // takes the following cell even while the animation is still running.
            currentCoroutine = StartCoroutine(MoveOverSeconds(gameObject, currentPos, visualPos, timePerTick));
            unit.path.RemoveAt(0);
            unit.haveMoved = true;
        }

        /// <summary>
        /// Animates one grid step. A rise of more than 0.5 uses a high cubic Bezier jump, a drop of
        /// more than 0.5 uses a landing curve, and anything else uses a straight lerp. The unit's
        /// logical position is only updated after the animation ends.
        /// </summary>
        public IEnumerator MoveOverSeconds(GameObject objectToMove, int2 actualPosition, float2 visualPosition, float seconds)
        {
            float elapsedTime = 0;
            Vector3 startingPos = objectToMove.transform.position;
            float initialEndHeight = Mouse3D.getHeight(actualPosition.x, actualPosition.y);
            // Cells below sea height are drawn at a fixed height of 1.51 rather than on the sea
            // floor.
            float endHeight = initialEndHeight < WorldDataHelper.seaHeight
                ? 1.51f
                : initialEndHeight;
            Vector3 endPos = new(visualPosition.x, endHeight, visualPosition.y);

            bool gottaYeet = false;
            bool goingToLand = false;
            float yeetIntensity = MonoSingleton<GameOptionsManager>.Instance.YoinkIntensity;

            if ((endPos.y - startingPos.y) > 0.5f && !gottaYeet)
            {
                gottaYeet = true;
            }
            else if ((startingPos.y - endPos.y) > 0.5f && !goingToLand)
            {
                goingToLand = true;
            }

            bool playedYeet = false;
            bool playedLanding = false;
            if (MonoSingleton<GameOptionsManager>.Instance.EnableAnimations)
            {
                animator.SetBool("IsWalking", true);
            }

            while (elapsedTime < seconds)
            {
                // elapsedTime is exactly 0 only on the first loop pass, so the road's jump effect
                // plays once at the start of the move.
                if (elapsedTime == 0 && !playedYeet && gottaYeet)
                {
                    Rotations.RoadOrientationManager roadOrientationManager = _gridBuilder.grid.GetGridObjectRoad((int)startingPos.x, (int)startingPos.z)?.Instance?.GetComponent<Rotations.RoadOrientationManager>();
                    if (roadOrientationManager != null)
                    {
                        roadOrientationManager.PlayYeet(endPos - startingPos);
                    }

                    playedYeet = true;
                }
                else if (elapsedTime > 0.9f && !playedLanding && gottaYeet)
                {
                    if (MonoSingleton<GameOptionsManager>.Instance.EnableParticles && LandingParticle != null)
                    {
                        LandingParticle.Play();
                    }
                    playedLanding = true;
                    _landingAudioSource.Play();
                }

                if (gottaYeet)
                {
                    // Control points sit 10% and 30% along the way, lifted by the option intensity
                    // and two thirds of it, so the arc peaks early and then falls onto the target.
                    Vector3 p1 = (((endPos - startingPos) * 0.1f) + startingPos) + new Vector3(0, yeetIntensity, 0);
                    Vector3 p2 = (((endPos - startingPos) * 0.3f) + startingPos) + new Vector3(0, 0.66f * yeetIntensity, 0);
                    objectToMove.transform.position = CalculateCubicBezierPoint(elapsedTime / seconds, startingPos, p1, p2, endPos);
                    MonoSingleton<ItemStatsManager>.Instance.UpdateCustomStat("to_the_moon", 1);
                }
                else if (goingToLand)
                {
                    // For a drop, the curve stays high until 70% of the way (one unit up), then
                    // comes down through the 90% point.
                    Vector3 p1 = (((endPos - startingPos) * 0.7f) + startingPos) + new Vector3(0, 1f, 0);
                    Vector3 p2 = (((endPos - startingPos) * 0.9f) + startingPos) + new Vector3(0, 0f, 0);
                    objectToMove.transform.position = CalculateCubicBezierPoint(elapsedTime / seconds, startingPos, p1, p2, endPos);
                }
                else
                {
                    objectToMove.transform.position = Vector3.Lerp(startingPos, endPos, (elapsedTime / seconds));
                }

                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            unit.position = new Position3D(actualPosition.x, actualPosition.y);
            // A worker that has already been placed in its assigned building by
            // SetPositionInBuilding is not snapped back to the path cell.
            if (assginedToBuilding == null || (assginedToBuilding != null && !assginedToBuilding.arrivedWorkers.Contains(this)))
            {
                objectToMove.transform.position = endPos;
            }

            // With the path used up and a building assigned, the model's local rotation is reset
            // so that it faces the building's frame.
            if (!unit.path.Any() && assginedToBuilding is not null)
            {
                Model.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
        }

        /// <summary>
        /// X is checked before Z, so only axis-aligned steps rotate correctly. int2.y holds the
        /// grid Z. Moving +x gives 90°, -x 270°, +z 0° and -z 180°; a step to the same cell keeps
        /// the current heading.
        /// </summary>
        private void RotateWorkerToWalkingDirection(int2 endPos)
        {
            var currentPos = transform.position;
            if ((int)currentPos.x < endPos.x)
            {
                Model.transform.eulerAngles = new Vector3(0, 90, 0);
            }
            else if ((int)currentPos.x > endPos.x)
            {
                Model.transform.eulerAngles = new Vector3(0, 270, 0);
            }
            else if ((int)currentPos.z < endPos.y)
            {
                Model.transform.eulerAngles = new Vector3(0, 0, 0);
            }
            else if ((int)currentPos.z > endPos.y)
            {
                Model.transform.eulerAngles = new Vector3(0, 180, 0);
            }
        }

        /// <summary>
        /// Standard cubic Bezier. At t = 0.5 the weights are 0.125, 0.375, 0.375 and 0.125 for p0
        /// to p3; t = 0 returns p0 and t = 1 returns p3.
        /// </summary>
        private Vector3 CalculateCubicBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            float u = 1 - t;
            float tt = t * t;
            float uu = u * u;
            float uuu = uu * u;
            float ttt = tt * t;

            return (uuu * p0) + (3 * uu * t * p1) + (3 * u * tt * p2) + (ttt * p3);
        }

        /// <summary>
        /// Builds the planner request from cached grid data: the worker's cell, the footprint it is
        /// leaving, the target's center and the target's footprint. The request is then queued with
        /// UnitController.
        /// </summary>
        public void RecalibrateAndPlan()
        {
            if (targets == null || !targets.Any())
            {
                return;
            }

            Vector3 position = transform.position;
            // The building just left takes priority; otherwise the recreation area the worker was
            // sent to serves as the start footprint.
            GridObject unitPositionGridObject = _departingFromThisGridObject ?? targetRecreationArea;
            GridObject targetGridObject = targets.FirstOrDefault();

            // Truncation maps the world position to a grid cell; for example, (12.7, y, 4.2)
            // becomes cell (12, 4).
            int2 fromLocation = new((int)position.x, (int)position.z);

            // Cached position of unit
            int2 unitPosition = MonoSingleton<GridCache>.Instance.GetPosition(unitPositionGridObject) ?? fromLocation;
            // Heights are clamped up to sea height, so footprints over water plan at sea level.
            int unitHeight = Math.Max(WorldDataHelper.seaHeight, WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, unitPosition.x, unitPosition.y));
            int2 unitSize = MonoSingleton<GridCache>.Instance.GetSize(unitPositionGridObject);

            // Cached position of target
            int2 targetCenter = MonoSingleton<GridCache>.Instance.GetCenter(targetGridObject);
            // A target missing from the cache falls back to cell (0, 0).
            int2 targetPosition = MonoSingleton<GridCache>.Instance.GetPosition(targetGridObject) ?? default;
            int targetHeight = Math.Max(WorldDataHelper.seaHeight, WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, targetPosition.x, targetPosition.y));
            int2 targetSize = MonoSingleton<GridCache>.Instance.GetSize(targetGridObject);

            unit.AssignNewTarget(
                new Position3D(fromLocation.x, fromLocation.y),
                new BuildingLocation(unitPosition.x, unitPosition.y, unitSize.x, unitSize.y, unitHeight),
                new Position3D(targetCenter.x, targetCenter.y),
                new BuildingLocation(targetPosition.x, targetPosition.y, targetSize.x, targetSize.y, targetHeight)
            );

            MonoSingleton<UnitController>.Instance.PlanForUnit(unit);
        }

        /// <summary>
        /// Returns false at the first unreachable building and true for an empty list.
        /// </summary>
        public bool CanPathToBuildings(List<BuildingLocation> buildingLocations)
        {
            bool result = true;

            foreach (BuildingLocation location in buildingLocations)
            {
                if (!SharedSpacePathFinder.HasPathBetweenUnitAndBuilding(unit.position, location))
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Runs at the start of every tick. Time spent inside a building never counts as stuck.
        /// After more than 3 motionless ticks the patience icon shows; after more than 25 away from
        /// a road, the worker is teleported to a recreation area.
        /// </summary>
        private void CheckIfStuck()
        {
            // A worker inside a building with a route but no targets gets the route applied again.
            // This rebuilds the targets from the steps and resets the step index to 0.
            if(currentBuilding is not null && Route != null && !targets.Any())
            {
                SetRoute(Route, false, null);
            }

            if (currentBuilding is not null)
            {
                return;
            }

            Vector3 position = gameObject.transform.position;
            if (_lastPosition == position)
            {
                _howLongStuckAtPosition += 1;
            }
            else
            {
                _howLongStuckAtPosition = 0;
            }

            _lastPosition = position;

            // Advancing to a new route step counts as progress, even when the position hasn't
            // changed.
            if (_lastRouteStepIndex != CurrentRouteStepIndex)
            {
                _howLongStuckAtPosition = 0;
            }

            _lastRouteStepIndex = CurrentRouteStepIndex;

            // Start showing worker patience visualization if stuck for a while
            patienceVisualization.SetActive(_howLongStuckAtPosition > 3 ? true : false);

            // For example, 26 ticks at the same position off a road lead to the teleport; on a
            // road the worker keeps waiting, though the icon stays visible.
            if (_howLongStuckAtPosition <= 25 || MonoSingleton<SpaceMap>.Instance.ContainsRoad(unit.position))
            {
                return;
            }

            // Worker have been stuck for a while, send it back to a recreation area
            patienceVisualization.SetActive(false);
            MonoSingleton<RecreationAreaManager>.Instance.TeleportWorkerToRecreationArea(this);
        }

        /// <summary>
        /// Resets the step index and applies the full arrival penalty. A non-null route replaces
        /// the targets with its steps' buildings. A null route either marks the worker as finishing
        /// its current trip or, with ignoreRouteFinish, drops the assignment and path.
        /// </summary>
        internal void SetRoute(Route route, bool ignoreRouteFinish = false, List<GridObject> predeterminedTargets = null, bool loaded = false)
        {
            requestedPath = false;
            Route = route;
            CurrentRouteStepIndex = 0;
            tickPenaltyForRoute = TICK_PENALTY_FOR_ROUTE_MAX;

            if (route != null)
            {
                // Saved targets take precedence; otherwise each step's building is looked up by ID
                // in step order.
                List<GridObject> gridObjects = predeterminedTargets ?? route.Steps.Select(x => _gridBuilder.GetBuildingGridObjectForId(x.BuildingId)).ToList();
                SetTargets(gridObjects);
                unit.waitingAtBuilding = false;

                // When restored from a save, the first-departure flags are left alone; OnLoad
                // restores them afterwards.
                if (!loaded)
                {
                    route.FirstDeparture = true;
                    firstDeparture = true;
                }
            }
            else if (!ignoreRouteFinish)
            {
                finishingRouteAfterBeingFired = true;
            }
            else if (ignoreRouteFinish)
            {
                assginedToBuilding = null;
                unit.waitingAtBuilding = false;
                unit.path.Clear();
            }
        }

        internal void SetAssignedBuilding(BaseBuilding building)
        {
            assginedToBuilding = building;

            // Gathers every grid object whose instance carries a BaseBuilding with the same _id.
            List<GridObject> gridObjects = _gridBuilder.grid.GetAllGridObjectsBuildingsEnumerable().Where(x => building._id == x.Instance?.GetComponent<BaseBuilding>()._id).ToList();
            
            SetTargets(gridObjects);
        }

        /// <summary>
        /// Every route, assignment and load change ends up here. Null becomes an empty list. If the
        /// worker is inside a building, that building is recorded as the departure point and told
        /// the worker leaves, before planning, so the plan starts from its footprint.
        /// </summary>
        private void SetTargets(List<GridObject> targets)
        {
            if (targets == null)
            {
                targets = new List<GridObject>();
            }
            this.targets = targets;
            finishingRouteAfterBeingFired = false;

            if (currentBuilding != null)
            {
                _departingFromThisGridObject = _gridBuilder.grid.GetGridObjectBuilding(currentBuilding.GridX, currentBuilding.GridZ);
                currentBuilding.WorkerDepartsFromBuilding(this);
            }

            RecalibrateAndPlan();
        }

        /// <summary>
        /// Stops the movement coroutine so that the worker doesn't keep sliding to the cell it was
        /// heading for.
        /// </summary>
        public void ResetTargets()
        {
            assginedToBuilding = null;
            targets.Clear();
            unit.waitingAtBuilding = false;
            if (currentCoroutine != null)
            {
                StopCoroutine(currentCoroutine);
            }
        }

        /// <summary>
        /// Unwinds the worker's current job: leaves or un-promises the building, updates the
        /// route's worker count, clears the route, then assigns the nearest recreation area, which
        /// sets new targets and plans.
        /// </summary>
        public void BootWorker()
        {
            // && binds tighter than ||, so this reads as (assigned to a non-recreation building)
            // or (inside any building). Unity's bool conversion treats destroyed objects as false.
            if (assginedToBuilding && assginedToBuilding is not RecreationArea || currentBuilding)
            {
                if (currentBuilding && currentBuilding.arrivedWorkers.Contains(this))
                {
                    currentBuilding.arrivedWorkers.Remove(this);
                    transform.SetParent(WorkerManager.workerParentCollection);
                }
                else if (assginedToBuilding)
                {
                    assginedToBuilding.PromisedWorkers -= 1;
                }

                // The freed building asks the manager to look for replacement workers on the next
                // tick.
                MonoSingleton<WorkerManager>.Instance.TryToAssignWorkersNextTick = true;
            }

            ResetTargets();

            if (!finishingRouteAfterBeingFired)
            {
                // The last worker leaving a route pauses it; otherwise the route just loses one
                // worker.
                if (Route != null && Route.AssignedWorkers == 1)
                {
                    Route.Paused = true;
                }
                else if (Route != null && Route.AssignedWorkers > 1)
                {
                    Route.AssignedWorkers--;
                }
            }

            MonoSingleton<RouteManager>.Instance.AddRouteIfPaused(Route);

            SetRoute(null, true);

            (GridObject gridObject, RecreationArea recreationArea) = MonoSingleton<RecreationAreaManager>.Instance.GetRecreationAreaNearestToPosition(transform.position);
            SetAssignedBuilding(recreationArea);

            targetRecreationArea = gridObject;
            Inventory.Clear();
        }

        /// <summary>
        /// Returns true when the worker should stop at this step; a toast is shown in that case.
        /// Mid-route steps, a first departure, or a route with AmountOfRuns 0 that isn't paused all
        /// return false. The first case also clears the first-departure flags.
        /// </summary>
        public bool HandleLimitedRunsAndRoutePause()
        {
            if ((Route.AmountOfRuns == 0 && !Route.Paused) || (firstDeparture || CurrentRouteStepIndex != 0))
            {
                Route.FirstDeparture = false;
                firstDeparture = false;
                return false;
            }
            else if (!(Route.HaveAllStepsDoneAllRuns() || Route.Paused))
            {
                return false;
            }

            Route.HandleShowToast();
            return true;
        }

        /// <summary>
        /// With 3 steps the index goes 0, 1, 2, 0. Each advance re-applies the arrival penalty and
        /// notifies listeners.
        /// </summary>
        public void UpdateRouteStep()
        {
            if (Route == null)
            {
                return;
            }

            CurrentRouteStepIndex += 1;
            if (CurrentRouteStepIndex >= Route.Steps.Count)
            {
                CurrentRouteStepIndex = 0;
            }

            tickPenaltyForRoute = TICK_PENALTY_FOR_ROUTE_MAX;
            MonoSingleton<RouteManager>.Instance.RouteStepUpdated?.Invoke(this, Route.Id);
        }

        public RouteStep GetLastRouteStep()
        {
            // At index 0 the previous step wraps to the last one.
            return CurrentRouteStepIndex <= 0
                ? Route?.Steps.Last()
                : Route?.Steps[CurrentRouteStepIndex - 1];
        }

        public RouteStep GetCurrentRouteStep()
        {
            return Route?.Steps[CurrentRouteStepIndex];
        }

        public RouteStep GetNextRouteStep()
        {
            // With 3 steps, index 2 wraps to the first step. With no route, both the comparison
            // and the result are null.
            return CurrentRouteStepIndex < (Route?.Steps.Count - 1)
                ? Route?.Steps[CurrentRouteStepIndex + 1]
                : Route?.Steps.First();
        }

        /// <summary>
        /// Stops the step coroutine first, because it would otherwise keep writing the worker's
        /// position after it has been parented into the building slot.
        /// </summary>
        public void SetPositionInBuilding(Transform position)
        {
            if (currentCoroutine != null)
            {
                StopCoroutine(currentCoroutine);
            }
            animator.SetBool("IsWalking", false);

            transform.position = position.position;
            transform.SetParent(position);
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            Model.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        /// <summary>
        /// Reacts only to this worker's departure. It clears waiting and the path, so the next tick
        /// plans toward the new head of the queue.
        /// </summary>
        private void OnWorkerDepartsFromBuilding(object sender, WorkerBuildingInteractionBuildingEventArgs e)
        {
            if (e.Id != Id)
            {
                return;
            }

            this.unit.path.Clear();
            this.unit.waitingAtBuilding = false;

            // A worker with nothing queued heads to the nearest recreation area. No plan is made
            // here; the next tick's empty-path check does that.
            if (targets.Count == 0)
            {
                GridObject recreationArea = MonoSingleton<RecreationAreaManager>.Instance.GetRecreationAreaNearestToPosition(this.transform.position).Item1;
                targets.Add(recreationArea);

                return;
            }

            // Rotates the queue: [A, B, C] becomes [B, C, A], and A becomes the start footprint
            // for the next plan.
            GridObject departedFromGridObject = targets.First();
            targets.Remove(departedFromGridObject);
            targets.Add(departedFromGridObject);

            _departingFromThisGridObject = departedFromGridObject;

            floatingInventoryVisualizer.Initialize(Inventory);
            WorkerAttributeUI.Instance.UpdateIfOpen(this.Id);
        }

        /// <summary>
        /// Looks at the four orthogonal neighbours of the cell (x, z) and keeps those holding a
        /// building with a live instance. The height test compares the worker's cell with the
        /// target's start cell, with a tolerance of 0.1, or 1.1 for harbors.
        /// </summary>
        private List<GridObject> GetNearbyObjects(GridObject target, int x, int z)
        {
            IEnumerable<GridObject> gridObjects = new List<(int, int)>
            {
                (x, z + 1),
                (x, z - 1),
                (x + 1, z),
                (x - 1, z)
            }.Select(c =>
            {
                if (target == null)
                {
                    return null;
                }

                double maxHeigtDiff = 0.1;
                if (target.GridTypeDefinition is BuildingDefinition buildingDefinition)
                {
                    if (buildingDefinition.BuildingTypeId == BuildingType.Harbor || buildingDefinition.BuildingTypeId == BuildingType.HarborAbandoned)
                    {
                        maxHeigtDiff = 1.1;
                    }
                }

                if (Math.Abs(Mouse3D.getHeight(x, z) - Mouse3D.getHeight(target.StartX, target.StartZ)) > maxHeigtDiff)
                {
                    return null;
                }

                GridObject gridObject = target.Grid.GetGridObjectBuilding(c.Item1, c.Item2);
                if (gridObject != null && gridObject.Instance != null)
                {
                    return gridObject;
                }
                else
                {
                    return null;
                }
            });

            return gridObjects.Where(b => b != null).ToList();
        }

        /// <summary>
        /// Parents the model under the worker, scales and lowers it, and turns off its shadows. It
        /// then registers the model with the crowd manager for GPU instancing; OnDestroy removes it
        /// again.
        /// </summary>
        public void LoadWorkerModel(int index, GameObject workerModel)
        {
            GameObject model = Instantiate(workerModel, transform);
            model.transform.localScale = new Vector3(0.15f, 0.15f, 0.15f);
            model.transform.localPosition = new Vector3(0f, -0.1f, 0f);

            Model = model;
            attributes.WorkerModel = index;

            SkinnedMeshRenderer[] gameObjects = model.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach(SkinnedMeshRenderer renderer in gameObjects)
            {
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
            animator = model.GetComponent<Animator>();
            Model.AddComponent<GPUInstancer.GPUInstancerPrefabRuntimeHandler>();
            MonoSingleton<World>.Instance.crowdManager.AddPrefabInstance(Model.GetComponent<GPUInstancer.GPUInstancerPrefab>(), true);
        }

        /// Event handlers

        private void OnRoadDeleted(object sender, RoadDeletedEventArgs args)
        {
            // Deletions on cells the space path finder never assessed can't affect the current
            // path, so they are ignored.
            if (!unit.spacePathFinder.HaveAssessed(new Position3D(args.X, args.Z)))
            {
                return;
            }

            unit.path.Clear();
            unit.spacePathFinder.Clear();

            RecalibrateAndPlan();
        }

        /// <summary>
        /// A moved building forces a new plan only if it is one of the route's steps or the
        /// assigned building.
        /// </summary>
        private void OnBuildingMoved(object sender, BuildingMovedEventArgs args)
        {
            if (
                    (Route != null && Route.Steps.Any(step => step.BuildingId == args.GridObject.Id))
                    || (assginedToBuilding != null && assginedToBuilding.gameObject == args.GridObject.Instance)
            )
            {
                unit.path.Clear();

                RecalibrateAndPlan();
            }
        }

        public override string ToString()
        {
            // Prefers the assigned building, then the current building, then the route's name.
            string ownershipDisplay = assginedToBuilding != null ? $"assigned: {assginedToBuilding}" : currentBuilding != null ? $"current: {currentBuilding}" : $"route: {Route.Name}";
            return $"[{Id}]: {ownershipDisplay}";
        }

        /// <summary>
        /// Restores a saved worker. The order matters: SetRoute resets the step index, so the saved
        /// index and flags are applied after it. An assigned building is only restored when there
        /// is no route, and restoring it adds one PromisedWorkers to rebuild that count.
        /// </summary>
        public void OnLoad(WorkerControllerPreset preset, List<Route> saveDataRoutes)
        {
            var gridBuilder = GridManager.GridBuilder;
            Id = preset.ID;
            attributes = preset.Attributes;
            name = attributes.lastName.ToString();

            Route route = null;
            if(preset.RouteId != System.Guid.Empty)
            {
                route = saveDataRoutes.FirstOrDefault(x => x.Id == preset.RouteId);
            }

            // An empty saved list becomes null, so SetRoute rebuilds the targets from the route's
            // steps.
            List<GridObject> targets = preset.Targets.Count > 0 ? preset.Targets.Select(target => gridBuilder.GetBuildingGridObjectForId(target)).ToList() : null;

            if (route != null)
            {
                SetRoute(route, false, targets, true);
            }

            CurrentRouteStepIndex = preset.CurrentRouteStepIndex;
            acceptedRouteStep = preset.AcceptedRouteStep;
            firstDeparture = preset.FirstDeparture;


            if(Route == null && preset.AssignedToBuilding != System.Guid.Empty)
            {
                SetAssignedBuilding(gridBuilder.GetBuildingGridObjectForId(preset.AssignedToBuilding).Instance.GetComponent<BaseBuilding>());
            }

            if(assginedToBuilding is not null)
            {
                assginedToBuilding.PromisedWorkers += 1;
            }

            if(preset.CurrentBuilding != System.Guid.Empty)
            {
                currentBuilding = gridBuilder.GetBuildingGridObjectForId(preset.CurrentBuilding).Instance.GetComponent<BaseBuilding>();
            }

            if (preset.TargetRecreationArea != System.Guid.Empty)
            {
                targetRecreationArea = gridBuilder.GetBuildingGridObjectForId(preset.TargetRecreationArea);
            }

            promisedToWork = preset.PromisedToWork;

            // The inventory is refilled before the visualizer is initialized, so the floating
            // display shows the loaded contents.
            Inventory.AddResources(preset.Inventory);
            floatingInventoryVisualizer.Initialize(Inventory);
        }
    }
}
