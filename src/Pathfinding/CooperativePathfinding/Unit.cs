using System;
using System.Collections.Generic;
using RensaTro.Pathfinding;
using Unity.Mathematics;

namespace Pathfinding.CooperativePathfinding
{
    /// <summary>
    /// A worker as the path finders see it: where it is, where it goes and the planned steps, each
    /// a grid cell with the point the model walks to.
    /// </summary>
    public class Unit
    {
        public readonly Guid id;
        public readonly List<(int2, float2)> path = new List<(int2, float2)>();
        public readonly SharedSpacePathFinder spacePathFinder = new SharedSpacePathFinder();

        public Position3D position;
        public BuildingLocation positionBuilding;
        public Position3D destination;
        public BuildingLocation destinationBuilding;

        public bool waitingAtBuilding;
        public bool haveMoved;
        public bool havePerformedPathFinding;
        public bool didFailToFindARouteToTarget;
        /// <summary>
        /// Set when the last plan had to wait for room on a full road cell.
        /// </summary>
        public bool isAskingToMove;
        /// <summary>
        /// Times the unit was replanned before it finished its path.
        /// </summary>
        public int offCourseCount;

        public Unit(WorkerController worker)
        {
            id = worker.Id;
        }

        /// <summary>
        /// The unit's own building (or cell) is walkable for the next plan; the target is reached
        /// next to the target building.
        /// </summary>
        public void AssignNewTarget(Position3D from, BuildingLocation fromBuilding, Position3D target, BuildingLocation targetBuilding)
        {
            position = from;
            positionBuilding = fromBuilding;
            destination = target;
            destinationBuilding = targetBuilding;
        }
    }
}
