/*
 * Describes a rectangular building footprint on a single height level and tests whether a grid
 * cell touches it from outside along one of its edges. The == and != operators compare all five
 * fields, while ToString leaves out height.
 */
namespace Pathfinding.CooperativePathfinding
{
    public readonly struct BuildingLocation
    {
        public readonly int x;
        public readonly int y;
        public readonly int xSize;
        public readonly int ySize;
        public readonly int height;

        public BuildingLocation(int x, int y, int xSize, int ySize, int height)
        {
            this.x = x;
            this.y = y;
            this.xSize = xSize;
            this.ySize = ySize;
            this.height = height;
        }

        /// <summary>
        /// A cell counts only when it lies one step outside a side and within that side's span, so
        /// diagonal corner cells and cells inside the footprint return false. Example: with x=2 and
        /// xSize=3, the columns checked are 1 and 5, and otherY must lie in [y, y+ySize).
        /// </summary>
        public bool IsNextTo(int otherX, int otherY, int otherHeight)
        {
            // A cell on a different level is never adjacent, whatever its coordinates.
            if (height != otherHeight)
            {
                return false;
            }
            
            if (otherX == x - 1 || otherX == x + xSize)
            {
                return otherY >= y && otherY < y + ySize;
            }

            if (otherY == y - 1 || otherY == y + ySize)
            {
                return otherX >= x && otherX < x + xSize;
            }

            return false;
        }
        
        public static bool operator ==(BuildingLocation bl1, BuildingLocation bl2)
        {
            return bl1.x == bl2.x && bl1.y == bl2.y && bl1.xSize == bl2.xSize && bl1.ySize == bl2.ySize && bl1.height == bl2.height;
        }

        public static bool operator !=(BuildingLocation bl1, BuildingLocation bl2)
        {
            return bl1.y != bl2.y || bl1.x != bl2.x || bl1.xSize != bl2.xSize || bl1.ySize != bl2.ySize || bl1.height != bl2.height;
        }
        
        public override string ToString()
        {
            return $"[{x},{y}] [{xSize},{ySize}]";
        }
    }
}
