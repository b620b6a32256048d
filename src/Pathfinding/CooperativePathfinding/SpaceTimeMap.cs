/*
 * Keeps a copy of each road tile's data for every time slot in the inherited worldMap dictionary,
 * under an index whose time part wraps modulo tSize. On each EventManager tick it empties the slot
 * whose tick has passed. Initialize must run first, because it sets the size, creates the
 * dictionary and subscribes to ticks; OnDestroy removes the subscription.
 */
using System;
using System.Collections.Generic;
using RensaTro;

namespace Pathfinding.CooperativePathfinding
{
    /// <summary>
    /// The road map over time: every road tile has one entry per time step in a window of
    /// worldSize.tSize ticks, holding the units that reserved it for that tick. Time step t lives
    /// in slot t % tSize; a slot is emptied when its tick has passed.
    /// </summary>
    public class SpaceTimeMap : PathFinderMap<SpaceTimeMap>
    {
        private int _currentTimeStep;

        /// <summary>
        /// Each road adds tSize entries, so dividing gives the road count; 400 entries with a tSize
        /// of 8 means 50 roads.
        /// </summary>
        public int AmountOfRoads => worldMap.Count / worldSize.tSize;

        public void Initialize(int width, int height, int timeSteps)
        {
            Initialize(new Size3D(width, height, timeSteps));
            worldMap = new Dictionary<int, PositionData>();
            _currentTimeStep = 0;
            MonoSingleton<EventManager>.Instance.Tick += OnTick;
        }

        public int GetCurrentTimeStep()
        {
            return _currentTimeStep;
        }

        public override void AddRoadToWorldMap(int x, int y, int height, bool isWalkable, int congestion)
        {
            // Adds one entry per slot; Dictionary.Add throws if this tile was already added.
            for (var t = 0; t < worldSize.tSize; t++)
            {
                worldMap.Add(CalculateIndex(new Position3D(x, y, t)), new PositionData(x, y, isWalkable, height, congestion));
            }
        }

        public override void UpdateRoadOnWorldMap(int x, int y, bool isWalkable)
        {
            for (var t = 0; t < worldSize.tSize; t++)
            {
                // Tiles that were never added are skipped.
                if (worldMap.TryGetValue(CalculateIndex(new Position3D(x, y, t)), out var positionData))
                {
                    positionData.isWalkable = isWalkable;
                }
            }
        }

        public override void RemoveRoadFromWorldMap(int x, int y)
        {
            for (var t = 0; t < worldSize.tSize; t++)
            {
                worldMap.Remove(CalculateIndex(new Position3D(x, y, t)));
            }
        }

        public override void Clear()
        {
            worldMap.Clear();
        }

        public override int CalculateIndex(Position3D position)
        {
            // The time wraps, so step t shares a slot with step t plus tSize; with xSize 10,
            // totalXY 100 and tSize 8, (3, 2, t 13) gives 3 + 20 + 100 × 5 = 523.
            return position.x + worldSize.xSize * position.y + worldSize.totalXY * (position.t % worldSize.tSize);
        }

        public override bool WithinBounds(Position3D position)
        {
            // There is no upper bound on t because time wraps into the window; only a negative t
            // is rejected.
            return position.x >= 0 && position.x < worldSize.xSize &&
                   position.y >= 0 && position.y < worldSize.ySize && position.t >= 0;
        }

        private void OnTick(object sender, EventArgs e)
        {
            // The slot of the step just finishing; step 13 with a tSize of 8 clears slot 5, which
            // next holds step 21.
            var passedSlot = _currentTimeStep % worldSize.tSize;
            foreach (var pair in worldMap)
            {
                // Integer division by totalXY recovers the slot, matching how CalculateIndex adds
                // the slot times totalXY.
                if (pair.Key / worldSize.totalXY == passedSlot) pair.Value.RemoveUnits();
            }

            // Advanced after clearing, so the cleared slot belongs to the step that just ended.
            _currentTimeStep++;
        }

        private void OnDestroy()
        {
            MonoSingleton<EventManager>.Instance.Tick -= OnTick;
        }
    }
}
