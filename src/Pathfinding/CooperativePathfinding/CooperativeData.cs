/*
 * Holds data types for a grid path search that tracks time steps. PathNode holds a cell's
 * position, time step, accumulated cost, estimated distance and back-link. PathResult collects the
 * cells of a found path, and PathNodeHeap is a priority queue that returns the node with the
 * lowest fCost first. The heap keeps a sorted set of distinct priorities, a map from each priority
 * to the node indexes that share it, and a map from node index to node.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using RensaTro.Buildings;
using RensaTro.GridMap.Scripts;
using RensaTro.Pathfinding;
using Unity.Mathematics;
using UnityEngine;

namespace Pathfinding.CooperativePathfinding
{
    public struct PathNode
    {
        public int index;
        public Position3D position;
        
        public float gCost;
        public int time;
        
        /// <summary>
        /// Estimated remaining distance; fCost() adds it to gCost to rank nodes in PathNodeHeap.
        /// </summary>
        public float distance;
        
        /// <summary>
        /// -1 marks a node with no predecessor, as the constructor sets it.
        /// </summary>
        public int cameFromNodeIndex;
        public SearchDirection direction;
        
        public PathNode(int index, Position3D position)
        {
            this.index = index;
            this.position = position;
            gCost = 0f;
            time = 0;
            distance = 0f;
            cameFromNodeIndex = -1;
            direction = SearchDirection.West;
        }

        public float fCost()
        {
            return gCost + distance;
        }

        public override string ToString()
        {
            // Prints x, y and the time step, then the node index and, after the arrow, the
            // predecessor index.
            return string.Format("[{0},{1},{2}] ({3}) <= {4}", position.x, position.y, time, index, cameFromNodeIndex);
        }
    }

    public struct PathResult
    {
        /// <summary>
        /// Null until Initialize is called; because PathResult is a struct, its copies share this
        /// same list.
        /// </summary>
        private List<int2> _positions;
        
        public void Initialize()
        {
            _positions = new List<int2>();
        }

        public IEnumerable<int2> GetPositionsReversed()
        {
            // Copies to an array first, so the returned sequence is not affected by later inserts,
            // and it yields the positions in reverse insertion order.
            return _positions.ToArray().Reverse();
        }

        public bool ContainsAnyOfPositions(IEnumerable<int2> positions)
        {
            return _positions.Intersect(positions).Any();
        }

        public bool HasPositions() => _positions.Any();
        public int PathLength() => _positions.Count;

        public void InsertPosition(Position3D position)
        {
            // Stores the cell as a two-component int2.
            _positions.Add(position.ToInt2());
        }

        public void Clear()
        {
            _positions.Clear();
        }
    }

    public class PathNodeHeap
    {
        /// <summary>
        /// All node indexes that share a priority, in insertion order; RemoveFirstNode pops the
        /// last one first.
        /// </summary>
        private readonly Dictionary<float, int[]> _priorityIndexes;
        private readonly SortedSet<float> _priorities;
        private readonly Dictionary<float, PathNode> _data;

        /// <summary>
        /// Number of nodes added minus nodes removed since the last Clear.
        /// </summary>
        private int _size;

        public PathNodeHeap()
        {
            _priorityIndexes = new Dictionary<float, int[]>();
            _priorities = new SortedSet<float>();
            _data = new Dictionary<float, PathNode>();
        }
        
        public void Clear()
        {
            _size = 0;
            _priorityIndexes.Clear();
            _priorities.Clear();
            _data.Clear();
        }
        
        public void AddNode(PathNode pathNode)
        {
            // Indexes stay in _data after removal, so an index that was once added is ignored
            // until Clear, even if the new copy has a lower cost.
            if (_data.ContainsKey(pathNode.index))
            {
                return;
            }

            var priority = pathNode.fCost();
            ++_size;
            // SortedSet ignores a repeated priority, so nodes sharing a priority are tracked
            // through _priorityIndexes instead.
            _priorities.Add(priority);
            _data.Add(pathNode.index, pathNode);

            int[] priorityIndexes;
            if (_priorityIndexes.ContainsKey(priority))
            {
                priorityIndexes = _priorityIndexes[priority];
                Array.Resize(ref priorityIndexes, priorityIndexes.Length + 1);
                priorityIndexes[priorityIndexes.Length - 1] = pathNode.index;
            }
            else
            {
                priorityIndexes = new []{pathNode.index};
            }
            
            _priorityIndexes[priority] = priorityIndexes;
        }

        public PathNode RemoveFirstNode()
        {
            // Needs Length() above 0: on an empty heap, Min is 0 and the index lookup throws.
            var priority = _priorities.Min;
            
            var priorityIndexes = _priorityIndexes[priority];
            var index = priorityIndexes[priorityIndexes.Length - 1];

            // The priority stays in the sorted set until its last index is popped.
            if (priorityIndexes.Length > 1)
            {
                Array.Resize(ref priorityIndexes, priorityIndexes.Length - 1);
                _priorityIndexes[priority] = priorityIndexes;
            }
            else
            {
                _priorityIndexes.Remove(priority);
                _priorities.Remove(priority);
            }

            --_size;
            
            // The node's data is left in _data, so GetNode still finds it after removal.
            return _data[index];
        }
        
        public PathNode GetNode(int index)
        {
            return _data[index];
        }

        public int Length() => _size;
    }
}
