/*
 * Provides the shared base for singleton path-finding maps that keep road cells in a dictionary
 * keyed by an integer index. Subclasses decide how a position becomes an index and what counts as
 * in bounds. The base methods check bounds first and then look up the cell, so an out-of-range or
 * missing cell reports no space, and SetUnit ignores it without error.
 */
using System.Collections.Generic;
using RensaTro.GridMap.Scripts;
using UnityEngine;

namespace Pathfinding.CooperativePathfinding
{
    public abstract class PathFinderMap<T> : MonoSingleton<T> where T : MonoBehaviour
    {
        internal Size3D worldSize;
        internal Dictionary<int, PositionData> worldMap;
        
        public abstract void AddRoadToWorldMap(int x, int y, int height, bool isWalkable, int congestion);
        
        public abstract void UpdateRoadOnWorldMap(int x, int y, bool isWalkable);
        
        public abstract void RemoveRoadFromWorldMap(int x, int y);
        
        public abstract void Clear();
        
        public abstract int CalculateIndex(Position3D position);

        public abstract bool WithinBounds(Position3D position);
        
        /// <summary>
        /// Only the size is stored here, so worldMap must be assigned by the subclass before
        /// HasSpaceAtPosition or SetUnit runs.
        /// </summary>
        protected void Initialize(Size3D size)
        {
            worldSize = size;
        }

        public bool HasSpaceAtPosition(Position3D position)
        {
            if (!WithinBounds(position))
            {
                return false;
            }

            var index = CalculateIndex(position);
            return worldMap.ContainsKey(index) && worldMap[index].HasSpace();
        }

        public void SetUnit(Position3D position, Unit unit)
        {
            if (!WithinBounds(position))
            {
                return;
            }
            
            var index = CalculateIndex(position);
            if (!worldMap.ContainsKey(index))
            {
                return;
            }
            
            // AddUnit skips ids that are already present, so repeating this call for the same unit
            // takes no extra slot.
            worldMap[index].AddUnit(unit);
        }
    }
}
