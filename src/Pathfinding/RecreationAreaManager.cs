/*
 * Keeps a registry of placed recreation areas, filled and emptied by building placed and deleted
 * events, and answers queries that pick an area by distance, reachability or worker counts.
 * Reachability checks go through SharedSpacePathFinder, using a BuildingLocation built from the
 * area's footprint and the terrain height at its start corner. Worker helpers hand out an
 * available parked worker, borrowing one from the area with the most available workers when
 * needed, and place booted workers in the least occupied area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Buildings;
using RensaTro.GridMap.Scripts;
using static RensaTro.GridMap.Scripts.GridBuilder;
using RensaTro.Pathfinding;
using Events;
using Pathfinding.CooperativePathfinding;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// This class is used to manage information/actions related to
    /// Recreation Areas.
    /// </summary>
    public class RecreationAreaManager : MonoSingleton<RecreationAreaManager>
    {
        /// <summary>
        /// Filled only by OnBuildingPlaced and emptied by OnBuildingDeleted.
        /// </summary>
        private readonly Dictionary<GridObject, RecreationArea> _recreationAreas = new Dictionary<GridObject, RecreationArea>();

        public void Start()
        {
            EventManager.Instance.BuildingPlaced += OnBuildingPlaced;
            EventManager.Instance.BuildingDeleted += OnBuildingDeleted;
        }

        /// <summary>
        /// Unsubscribes the same handlers that Start added.
        /// </summary>
        public void OnDestroy()
        {
            EventManager.Instance.BuildingPlaced -= OnBuildingPlaced;
            EventManager.Instance.BuildingDeleted -= OnBuildingDeleted;
        }

        private void OnBuildingPlaced(object sender, BuildingPlacedEventArgs e)
        {
            var recreationArea = e.Building as RecreationArea;
            // Non-recreation buildings are ignored, and a repeated placement event is skipped so
            // that Add cannot throw.
            if (recreationArea is null || _recreationAreas.ContainsKey(e.GridObject))
            {
                return;
            }

            _recreationAreas.Add(e.GridObject, recreationArea);
        }

        private void OnBuildingDeleted(object sender, BuildingDeletedEventArgs e)
        {
            // Called for every deleted building; Remove does nothing for keys that are not
            // recreation areas.
            _recreationAreas.Remove(e.GridObject);
        }

        public int GetRecreationAreaCount()
        {
            return _recreationAreas.Count;
        }
        
        public List<GridObject> GetRecreationAreaGridObjects()
        {
            return _recreationAreas.Keys.ToList();
        }

        public (GridObject GridObject, RecreationArea RecreationArea) GetRecreationAreaNearestToPosition(Vector3 position)
        {
            // Areas are sorted by distance first, and the path check then runs lazily, only until
            // FirstOrDefault finds the nearest reachable area.
            var (gridObject, recreationArea) = _recreationAreas
                .OrderBy(x => Vector3.Distance(x.Key.Instance.transform.position, position))
                .Where(x =>
                {
                    // The unit's world position is truncated to a cell, e.g. x 3.7, z 5.2 becomes
                    // cell 3,5.
                    var unitLocation = new Position3D((int)position.x, (int)position.z);

                    var level = WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, x.Key.StartX, x.Key.StartZ);
                    var buildingLocation = new BuildingLocation(x.Key.StartX, x.Key.StartZ,
                        x.Key.Width, x.Key.Height, level);

                    return SharedSpacePathFinder.HasPathBetweenUnitAndBuilding(unitLocation, buildingLocation);
                })
                .FirstOrDefault();

            // With no reachable area, or none registered, the result falls back to the area with
            // the fewest parked workers, which is (null, null) when the registry is empty.
            return recreationArea == null ? GetRecreationAreaWithLeastWorkers() : (gridObject, recreationArea);
        }

        public (GridObject GridObject, RecreationArea RecreationArea) GetRecreationAreaWithLeastWorkers()
        {
            // OrderBy is stable, so ties keep the registry's enumeration order; an empty registry
            // yields (null, null).
            var (gridObject, recreationArea) = _recreationAreas.OrderBy(x => x.Value.arrivedWorkers.Count).FirstOrDefault();
            return (gridObject, recreationArea);
        }

        public (GridObject GridObject, RecreationArea RecreationArea) GetRecreationAreaWithMostAvailableWorkers()
        {
            // Ranks by how many parked workers report IsAvailable, not by the total number parked.
            var (gridObject, recreationArea) = _recreationAreas.OrderByDescending(x => x.Value.arrivedWorkers
                .Count(worker => worker.IsAvailable())).FirstOrDefault();
            return (gridObject, recreationArea);
        }

        public RecreationArea GetNearestAvailableRecreationAreaForBuildings(Vector3 position, List<BuildingLocation> buildingLocations)
        {
            // Returns the nearest area whose paths reach every listed building, or null when none
            // does.
            var (gridObject, recreationArea) = _recreationAreas
                .OrderBy(ra => Vector3.Distance(position, ra.Key.Instance.transform.position))
                .FirstOrDefault(kv => CanRecreationAreaReachAllBuildings(kv, buildingLocations));

            return recreationArea;
        }
        
        private bool CanRecreationAreaReachAllBuildings(KeyValuePair<GridObject, RecreationArea> recreationArea, List<BuildingLocation> buildingLocations)
        {
            var gridObject = recreationArea.Key;
            
            var level = WorldDataHelper.GetHeightForGlobalPosition(MonoSingleton<World>.Instance, gridObject.StartX, gridObject.StartZ);
            var buildingLocation = new BuildingLocation(gridObject.StartX, gridObject.StartZ, gridObject.Width, gridObject.Height, level);
            
            // An empty building list passes, so the area counts as reachable.
            foreach (var location in buildingLocations)
            {
                if (!SharedSpacePathFinder.HasOrCalculatePathBetweenBuildings(buildingLocation, location))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Prefers the area's own available workers and takes the last one. Otherwise it borrows
        /// from the area with the most available workers; when that area has workers but none
        /// available, nothing moves and null is returned.
        /// </summary>
        public WorkerController AssignWorkerFromRecreationArea(RecreationArea recreationArea)
        {
            if (recreationArea == null)
            {
                return null;
            }
                
            if (recreationArea.arrivedWorkers.Any(w => w.IsAvailable()))
            {
                return recreationArea.arrivedWorkers.LastOrDefault(w => w.IsAvailable());
            }

            var (_, toMoveFrom) = GetRecreationAreaWithMostAvailableWorkers();
            if (!toMoveFrom.arrivedWorkers.Any())
            {
                return null;
            }

            TryMoveWorkerBetweenRecreationAreas(toMoveFrom, recreationArea);

            return recreationArea.arrivedWorkers.LastOrDefault(w => w.IsAvailable());
        }
        
        /// <summary>
        /// This teleports a worker to the recreation area that has the fewest
        /// workers already parked (arrived).
        /// </summary>
        public void TeleportWorkerToRecreationArea(WorkerController worker)
        {
            var (_, toMoveTo) = GetRecreationAreaWithLeastWorkers();
            
            // Expects at least one registered area, since toMoveTo is null when the registry is
            // empty.
            worker.BootWorker();
            toMoveTo.WorkerArrivesAtBuilding(worker);
        }

        private void TryMoveWorkerBetweenRecreationAreas(RecreationArea origin, RecreationArea destination)
        {
            if (!origin.arrivedWorkers.Any())
            {
                return;
            }
            
            // Takes the first available worker; it departs from the origin before it arrives at
            // the destination.
            var worker = origin.arrivedWorkers.FirstOrDefault(x => x.IsAvailable());
            if (worker is null)
            {
                return;
            }

            origin.WorkerDepartsFromBuilding(worker);
            destination.WorkerArrivesAtBuilding(worker);
        }
    }
}
