using System.Collections.Generic;
using System.Linq;
using RensaTro.dto;

namespace Pathfinding.CooperativePathfinding
{
    /// <summary>
    /// Keeps the units and plans their paths: a road route in space first, then timed steps that
    /// respect the road capacity.
    /// </summary>
    public class UnitController : MonoSingleton<UnitController>
    {
        private readonly List<Unit> _units = new List<Unit>();

        /// <summary>
        /// Sizes the road maps to the grid; the space-time map looks timeSteps ticks ahead.
        /// </summary>
        public void Initialize(int width, int height, int timeSteps)
        {
            MonoSingleton<SpaceMap>.Instance.Initialize(width, height, null);
            MonoSingleton<SpaceTimeMap>.Instance.Initialize(width, height, timeSteps);
        }

        public List<Unit> GetUnits()
        {
            return _units;
        }

        public void AddUnit(Unit unit)
        {
            _units.Add(unit);
        }

        public void RemoveUnit(Unit unit)
        {
            _units.Remove(unit);
        }

        public void PlanForUnit(Unit unit)
        {
            if (unit.path.Any()) unit.offCourseCount++;
            unit.path.Clear();
            unit.havePerformedPathFinding = true;

            var spacePath = unit.spacePathFinder.FindPath(unit.position, unit.positionBuilding, unit.destinationBuilding);
            unit.didFailToFindARouteToTarget = !spacePath.HasPositions();
            MonoSingleton<SpaceTimePathFinder>.Instance.PlanPath(unit, spacePath.GetPositionsReversed().Skip(1));
        }
    }
}
