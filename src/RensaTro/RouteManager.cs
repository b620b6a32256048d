/*
 * Tracks paused routes in a set and combines them with the active routes held by WorkerManager.
 * Only the paused set is saved and restored. OnLoad must come after Start, since Start assigns a
 * fresh empty set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.SaveSystem;

namespace RensaTro
{
    public class RouteManager : MonoSingleton<RouteManager>, ISaveSystemEntity
    {
        private HashSet<Route> _pausedRoutes;

        public EventHandler<Guid> RouteStepUpdated;

        void Start()
        {
            _pausedRoutes = new HashSet<Route>();
        }

        public IEnumerable<Route> GetAllRoutes()
        {
            return MonoSingleton<WorkerManager>.Instance.GetAllActiveRoutes()
                .Concat(GetAllPausedRoutes());
        }

        public IEnumerable<Route> GetAllRoutesForBuilding(Guid buildingId)
        {
            // A route belongs to a building when any of its steps uses that building's id.
            return GetAllRoutes()
                .Where(x => x.Steps.Any(s => s.BuildingId == buildingId));
        }

        public HashSet<Route> GetAllPausedRoutes()
        {
            // Returns the live set, so changes made by callers affect it.
            return _pausedRoutes;
        }

        public void AddRouteIfPaused(Route route)
        {
            // Null routes and routes that are not paused are ignored.
            if (route != null && route.Paused)
            {
                _pausedRoutes.Add(route);
            }
        }

        public void DeletePausedRoute(Route route)
        {
            _pausedRoutes.Remove(route);
        }

        /// <summary>
        /// Unlike DeletePausedRoute, this also resets the route's toast flag, so route must not be
        /// null.
        /// </summary>
        public void RemovePausedRoute(Route route)
        {
            _pausedRoutes.Remove(route);
            route.ResetToastShown();
        }

        public object OnSave()
        {
            return GetAllPausedRoutes().ToList();
        }

        public void OnLoad(SaveData saveData)
        {
            _pausedRoutes = saveData.pausedRoutes.ToHashSet();
        }
    }
}
