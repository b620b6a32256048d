using System.Collections.Generic;
using Pathfinding.CooperativePathfinding;
using Unity.Mathematics;

namespace RensaTro.dto
{
    /// <summary>
    /// Times a unit's road route, one cell per tick, on the space-time map. Within the map's time
    /// window each step reserves its road cell; a full cell makes the unit wait a tick where it
    /// stands, at most until the window ends.
    /// </summary>
    public class SpaceTimePathFinder : MonoSingleton<SpaceTimePathFinder>
    {
        public void PlanPath(Unit unit, IEnumerable<int2> cells)
        {
            var spaceTimeMap = MonoSingleton<SpaceTimeMap>.Instance;
            var spaceMap = MonoSingleton<SpaceMap>.Instance;
            RemoveUnitFromSpaceTimeMap(unit);
            unit.isAskingToMove = false;

            var window = spaceTimeMap.GetCurrentTimeStep() + spaceTimeMap.worldSize.tSize;
            var time = spaceTimeMap.GetCurrentTimeStep();
            var standingOn = unit.position.ToInt2();
            foreach (var cell in cells)
            {
                time++;
                while (time < window && spaceMap.ContainsRoad(new Position3D(cell.x, cell.y)) &&
                       !spaceTimeMap.HasSpaceAtPosition(new Position3D(cell.x, cell.y, time)))
                {
                    unit.isAskingToMove = true;
                    AddStep(unit, standingOn, time, true);
                    time++;
                }

                AddStep(unit, cell, time, time < window);
                standingOn = cell;
            }
        }

        public void RemoveUnitFromSpaceTimeMap(Unit unit)
        {
            foreach (var positionData in MonoSingleton<SpaceTimeMap>.Instance.worldMap.Values)
            {
                positionData.RemoveUnit(unit);
            }
        }

        /// <summary>
        /// The model walks to the cell's centre.
        /// </summary>
        private static void AddStep(Unit unit, int2 cell, int time, bool reserve)
        {
            if (reserve)
            {
                MonoSingleton<SpaceTimeMap>.Instance.SetUnit(new Position3D(cell.x, cell.y, time), unit);
            }

            unit.path.Add((cell, new float2(cell.x + 0.5f, cell.y + 0.5f)));
        }
    }
}
