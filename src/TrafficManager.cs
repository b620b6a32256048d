/*
 * Tracks which workers occupy each road tile, keyed by grid (x, z), and limits each tile to its
 * road's TrafficCapacity. Workers call MoveToPoint for each step. The call either moves the
 * worker's record to the target tile or refuses, and each refusal is counted per worker in the
 * circuit breaker. Once that count reaches TicksToBreakDeadLock, the move is allowed even over
 * capacity. Every add and remove pushes the tile's remaining free space to its map marker.
 */
using RensaTro.GridMap.Scripts;
using ModCore;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrafficManager : MonoSingleton<TrafficManager>
{
    private Dictionary<(int x, int z), List<Guid>> trafficDictionary;
    /// <summary>
    /// Counts consecutive refused moves per worker. It is cleared whenever the worker moves.
    /// </summary>
    private Dictionary<Guid, int> circuitBreakerDictionary;
    private GridBuilder gridBuilder;

    /// <summary>
    /// With the value 2, a blocked worker is refused on three calls (counter 0, 1, 2) and moves on
    /// the fourth.
    /// </summary>
    public int TicksToBreakDeadLock = 2;

    private void Start()
    {
        trafficDictionary = new Dictionary<(int x, int z), List<Guid>>();
        circuitBreakerDictionary = new Dictionary<Guid, int>();
        gridBuilder = GameObject.FindGameObjectWithTag("GridBuilder").GetComponent<GridBuilder>();
    }

    public bool MoveToPoint(int currentX, int currentZ, int targetX, int targetZ, Guid workerId)
    {
        // arrived at position
        if (currentX == targetX && currentZ == targetZ)
            return true;

        // A target that is not a road gives false and does not advance the circuit breaker.
        if (!(gridBuilder.grid.GetGridObjectRoad(targetX, targetZ)?.GridTypeDefinition is IRoadDefinition targetRoadDefinition))
            return false;

        var currentRoadCount = trafficDictionary.ContainsKey((targetX, targetZ)) ? trafficDictionary[(targetX, targetZ)].Count : 0;

        // check free spots on position
        if (currentRoadCount < targetRoadDefinition.TrafficCapacity)
        {
            // move worker
            AddWorkerToDictionary(targetX, targetZ, workerId);
            // The worker may not be recorded on the current tile, for example on its first move,
            // and removing it then changes nothing.
            RemoveWorkerFromDictionary(currentX, currentZ, workerId);

            circuitBreakerDictionary.Remove(workerId);
            return true;
        }

        //  calculate deadlock
        if (circuitBreakerDictionary.ContainsKey(workerId))
        {
            // deadlock, alert worker they can move anyway
            if (circuitBreakerDictionary[workerId] >= TicksToBreakDeadLock)
            {
                // A forced move can leave the target above capacity. Free space is then clamped to
                // 0.
                RemoveWorkerFromDictionary(currentX, currentZ, workerId);
                AddWorkerToDictionary(targetX, targetZ, workerId);

                circuitBreakerDictionary.Remove(workerId);
                return true;
            }

            circuitBreakerDictionary[workerId]++;
        }
        else
            circuitBreakerDictionary.Add(workerId, 0);

        return false;
    }

    public void ClearAllPositionsForWorker(Guid workerId)
    {
        // Only the lists are changed, not the dictionary, so this enumeration stays valid. Tiles
        // that end up empty keep their key with an empty list.
        foreach (var position in trafficDictionary.Where(x => x.Value.Contains(workerId)))
            RemoveWorkerFromDictionary(position.Key.x, position.Key.z, workerId);
    }

    private void AddWorkerToDictionary(int x, int z, Guid workerId)
    {
        if (trafficDictionary.ContainsKey((x, z)))
            trafficDictionary[(x, z)].Add(workerId);
        else
            trafficDictionary[(x, z)] = new List<Guid> { workerId };
        UpdateCongestions(x, z);
    }

    private void RemoveWorkerFromDictionary(int x, int z, Guid workerId)
    {
        if (trafficDictionary.ContainsKey((x, z)))
            trafficDictionary[(x, z)].Remove(workerId);

        UpdateCongestions(x, z);
    }

    private void UpdateCongestions(int x, int z)
    {
        var go = gridBuilder.grid.GetGridObjectRoad(x, z);
        // Tiles with no spawned instance have no marker to update.
        if (go?.Instance == null) return;

        int freeSpace = GetFreeSpaceOnPosition(x, z);
        go.Instance.GetComponentInChildren<UI.MapMarker>().UpdateCongestion(freeSpace);
    }

    private int GetFreeSpaceOnPosition(int x, int z)
    {
        if (!(gridBuilder.grid.GetGridObjectRoad(x, z)?.GridTypeDefinition is IRoadDefinition targetRoadDefinition))
            return 0;

        int currentRoadCount = trafficDictionary.ContainsKey((x, z)) ? trafficDictionary[(x, z)].Count : 0;
        // With capacity 2 and three occupants, free space is 0, not -1.
        return Math.Max(targetRoadDefinition.TrafficCapacity - currentRoadCount, 0);
    }
}
