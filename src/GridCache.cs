/*
 * GridCache, a singleton, reports a grid object's corner cell, size and centre in cell
 * coordinates. It gets the object's neighbour world positions from the GridHelpers extension,
 * which walks the object's four edges.
 */
using static RensaTro.GridMap.Scripts.GridBuilder;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

public class GridCache : MonoSingleton<GridCache>
{
    public List<Vector3> GetNeighbors(GridObject go)
    {
        return GridHelpers.GetNeighbors(go);
    }

    /// <summary>
    /// Nothing is stored here, and each call recomputes the list through GetNeighbors.
    /// </summary>
    public List<Vector3> GetCachedNeighbors(GridObject go)
    {
        return GetNeighbors(go);
    }

    internal int2 GetCenter(GridObject target)
    {
        // Integer division rounds the half-size down, so StartX 4 and Width 3 give 4 + 1 = 5.
        return new int2(target.StartX + target.Width / 2, target.StartZ + target.Height / 2);
    }

    internal int2? GetPosition(GridObject target)
    {
        if (target == null) return null;
        return new int2(target.StartX, target.StartZ);
    }

    internal int2 GetSize(GridObject target)
    {
        if (target == null) return new int2(1, 1);
        return new int2(target.Width, target.Height);
    }
}


public static class GridHelpers
{
    /// <summary>
    /// Adds the cell just outside each side, two per column and two per row, with corners excluded,
    /// so a 2 by 3 object gives 2*2 + 2*3 = 10 positions.
    /// </summary>
    public static List<Vector3> GetNeighbors(this GridObject target)
    {
        var worldPos = new List<Vector3>();

        for (int x = target.StartX; x < target.StartX + target.Width; x++)
        {
            {
                var _p = target.Grid.GetWorldPosition(x, target.StartZ - 1);
                worldPos.Add(_p);
            }
            {
                var _p = target.Grid.GetWorldPosition(x, target.StartZ + target.Height);
                worldPos.Add(_p);
            }
        }

        for (int z = target.StartZ; z < target.StartZ + target.Height; z++)
        {
            {
                var _p = target.Grid.GetWorldPosition(target.StartX - 1, z);
                worldPos.Add(_p);
            }
            {
                var _p = target.Grid.GetWorldPosition(target.StartX + target.Width, z);
                worldPos.Add(_p);
            }
        }
        return worldPos;
    }
}
