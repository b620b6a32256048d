/*
 * Records one road cell: its coordinates, walkability, height and capacity, plus the ids of the
 * units counted on it. Units are stored by Guid, so capacity counts distinct ids. HasSpace stays
 * true while that count is below maxUnits, which means a maxUnits of 0 or less never has space.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding.CooperativePathfinding
{
    public class PositionData
    {
        public int x;
        public int y;

        public bool isWalkable;
        public int height;
        public int maxUnits;
        
        /// <summary>
        /// Holds unit ids rather than Unit references, so membership depends only on Unit.id.
        /// </summary>
        private List<System.Guid> _units;
        
        public PositionData(int x, int y, bool isWalkable, int height, int maxUnits)
        {
            this.x = x;
            this.y = y;
            
            this.isWalkable = isWalkable;
            this.height = height;
            this.maxUnits = maxUnits;
            
            this._units = new List<System.Guid>();
        }
        
        public int GetUnitCount()
        {
            return _units.Count;
        }

        public bool HasSpace()
        {
            return _units.Count < maxUnits;
        }

        public bool HasUnits()
        {
            return _units.Count > 0;
        }

        /// <summary>
        /// The Contains check stops a repeated add from filling two slots with one unit.
        /// </summary>
        public void AddUnit(Unit unit)
        {
            if (!_units.Contains(unit.id))
            {
                _units.Add(unit.id);
            }
        }

        /// <summary>
        /// Removing a unit that is not present leaves the list unchanged.
        /// </summary>
        public void RemoveUnit(Unit unit)
        {
            _units.Remove(unit.id);
        }

        public void RemoveUnits()
        {
            _units.Clear();
        }
        
        public override string ToString()
        {
            return $"[{x},{y}] = {_units.Count}";
        }
    }
}
