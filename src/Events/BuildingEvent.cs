/*
 * Argument types for events about a building being placed, deleted or moved on the grid. Each
 * carries the grid object involved, and only the placed variant also carries the building
 * instance.
 */
using System;
using RensaTro.Buildings;
using static RensaTro.GridMap.Scripts.GridBuilder;

namespace Events
{
    public class BuildingPlacedEventArgs : EventArgs
    {
        public GridObject GridObject { get; }

        public BaseBuilding Building { get; }

        /// <summary>
        /// Stores both values exactly as given, with no null checks, for handlers to read.
        /// </summary>
        public BuildingPlacedEventArgs(GridObject gridObject, BaseBuilding building)
        {
            GridObject = gridObject;
            Building = building;
        }
    }

    public class BuildingDeletedEventArgs : EventArgs
    {
        public GridObject GridObject { get; }

        public BuildingDeletedEventArgs(GridObject gridObject)
        {
            GridObject = gridObject;
        }
    }

    public class BuildingMovedEventArgs : EventArgs
    {
        public GridObject GridObject { get; }

        public BuildingMovedEventArgs(GridObject gridObject)
        {
            GridObject = gridObject;
        }
    }
}
