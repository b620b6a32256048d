/*
 * Wraps a requested Route so it can be passed to event handlers.
 */
using System;

namespace Events
{
    public class NewRouteRequestedArgs : EventArgs
    {
        public Route Route { get; }

        public NewRouteRequestedArgs(Route route)
        {
            Route = route;
        }
    }
}
