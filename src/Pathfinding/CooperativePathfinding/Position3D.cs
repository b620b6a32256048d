/*
 * Holds a grid cell plus a time step t, used as a key for space and space-time lookups. The
 * two-argument constructor sets t to 0. The conversions to int2 and Vector2Int drop t, so two
 * positions that convert to the same cell can still differ under == when their t differs.
 */
using Unity.Mathematics;
using UnityEngine;

namespace Pathfinding.CooperativePathfinding
{
    public struct Position3D
    {
        public int x;
        public int y;
        public int t;

        public Position3D(int x, int y, int t)
        {
            this.x = x;
            this.y = y;
            this.t = t;
        }

        public Position3D(int x, int y)
        {
            this.x = x;
            this.y = y;
            this.t = 0;
        }

        public int2 ToInt2()
        {
            return new int2(x, y);
        }
        
        public Vector2Int ToVector2Int()
        {
            return new Vector2Int(x, y);
        }

        public static bool operator ==(Position3D p1, Position3D p2)
        {
            return p1.x == p2.x && p1.y == p2.y && p1.t == p2.t;
        }

        public static bool operator !=(Position3D p1, Position3D p2)
        {
            return p1.x != p2.x || p1.y != p2.y || p1.t != p2.t;
        }

        public override string ToString()
        {
            return $"[{x},{y},{t}]";
        }
    }
}
