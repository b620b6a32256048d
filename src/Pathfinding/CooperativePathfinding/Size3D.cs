/*
 * Describes grid dimensions with an optional time depth and caches the cell counts for one layer
 * and for the whole volume. The two-argument form sets tSize to 0 but sets totalXYT to totalXY, so
 * a flat map still reports one layer's worth of cells. For example, 10x8 gives 80 for both totals,
 * while 10x8x5 gives totalXYT 400.
 */
using Unity.Mathematics;
using UnityEngine;

namespace Pathfinding.CooperativePathfinding
{
    public struct Size3D
    {
        public int xSize;
        public int ySize;
        public int tSize;
        public int totalXY;
        public int totalXYT;

        public Size3D(int xSize, int ySize, int tSize)
        {
            this.xSize = xSize;
            this.ySize = ySize;
            this.tSize = tSize;

            this.totalXY = xSize * ySize;
            this.totalXYT = totalXY * tSize;
        }

        public Size3D(int xSize, int ySize)
        {
            this.xSize = xSize;
            this.ySize = ySize;
            this.tSize = 0;

            this.totalXY = xSize * ySize;
            this.totalXYT = totalXY;
        }

        /// <summary>
        /// Only the three dimensions are compared, because the totals are derived from them.
        /// </summary>
        public static bool operator ==(Size3D p1, Size3D p2)
        {
            return p1.xSize == p2.xSize && p1.ySize == p2.ySize && p1.tSize == p2.tSize;
        }

        public static bool operator !=(Size3D p1, Size3D p2)
        {
            return p1.xSize != p2.xSize || p1.ySize != p2.ySize || p1.tSize != p2.tSize;
        }

        public override string ToString()
        {
            return $"[{xSize},{ySize},{tSize}]";
        }
    }
}
