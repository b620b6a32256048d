using UnityEngine;

namespace RensaTro.Enums
{
    public static class FacingExtensions
    {
        /// <summary>
        /// The next quarter turn clockwise: Right, Down, Backward, Up, then Right again.
        /// </summary>
        public static Facing Rotate(this Facing facing) => (Facing)(((int)facing + 90) % 360);

        public static Vector3 ToBuildingRotationVector3(this Facing facing) => new Vector3(0f, (int)facing, 0f);

        /// <summary>
        /// Where a model whose pivot is its footprint's corner goes, so that once turned it covers
        /// the cells from (x, z) on. Width runs along x and height along z before the turn.
        /// </summary>
        public static (float x, float z) CalculateBuildingPosition(this Facing facing, float height, float width, float x, float z)
        {
            switch (facing)
            {
                case Facing.Down:
                    return (x, z + width);
                case Facing.Backward:
                    return (x + width, z + height);
                case Facing.Up:
                    return (x + height, z);
                default:
                    return (x, z);
            }
        }
    }
}
