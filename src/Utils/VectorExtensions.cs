/*
 * Extension helpers for Unity's Vector2Int, Vector3Int and Vector3. They convert between these
 * types and return copies with components set, added or subtracted. A 2D grid vector maps onto the
 * 3D ground plane: the 2D y becomes the 3D z, and the height goes into the 3D y. Single-axis and
 * two-axis helpers forward to the full AddXYZ/SubtractXYZ or AddXY/SubtractXY, passing zero for
 * untouched axes. Every method returns a new value and leaves its argument unchanged.
 */
using System;
using UnityEngine;

namespace Utils
{

    public static class VectorExtensions
    {
        // Vector2Int
        public static Vector2 ToVector2(this Vector2Int vector) => new Vector2(vector.x, vector.y);
        /// <summary>
        /// The 2D y goes to the 3D z with height 0, so (3, 5) becomes (3, 0, 5).
        /// </summary>
        public static Vector3Int ToVector3Int(this Vector2Int vector) => new Vector3Int(vector.x, 0, vector.y);

        /// <summary>
        /// The height goes into the 3D y, so (3, 5) with height 2 becomes (3, 2, 5).
        /// </summary>
        public static Vector3Int ToVector3Int(this Vector2Int vector, int height) => new Vector3Int(vector.x, height, vector.y);

        /// <summary>
        /// Same ground-plane mapping as the integer version, but with float components.
        /// </summary>
        public static Vector3 ToVector3(this Vector2Int vector) => new Vector3(vector.x, 0f, vector.y);

        /// <summary>
        /// Called as an ordinary method. It returns a Tuple with Item1 = x and Item2 = y.
        /// </summary>
        public static Tuple<int, int> Deconstruct(this Vector2Int vector) => new Tuple<int, int>(vector.x, vector.y);

        public static Vector2Int SetX(this Vector2Int vector, int x) => new Vector2Int(x, vector.y);

        public static Vector2Int SetY(this Vector2Int vector, int y) => new Vector2Int(vector.x, y);

        /// <summary>
        /// Integer addition here wraps on overflow in C#'s default unchecked context.
        /// </summary>
        public static Vector2Int AddXY(this Vector2Int vector, int x, int y) => new Vector2Int(vector.x + x, vector.y + y);

        public static Vector2Int AddX(this Vector2Int vector, int x) => vector.AddXY(x, 0);

        public static Vector2Int AddY(this Vector2Int vector, int y) => vector.AddXY(0, y);

        /// <summary>
        /// For example, (5, 5) minus (2, 1) gives (3, 4).
        /// </summary>
        public static Vector2Int SubtractXY(this Vector2Int vector, int x, int y) => new Vector2Int(vector.x - x, vector.y - y);

        public static Vector2Int SubtractX(this Vector2Int vector, int x) => vector.SubtractXY(x, 0);

        public static Vector2Int SubtractY(this Vector2Int vector, int y) => vector.SubtractXY(0, y);


        // Vector3Int
        public static Vector3 ToVector3(this Vector3Int vector) => new Vector3(vector.x, vector.y, vector.z);
        /// <summary>
        /// Drops the 3D y, so (3, 2, 5) becomes (3, 5). This undoes ToVector3Int for the x and z
        /// parts.
        /// </summary>
        public static Vector2Int ToVector2Int(this Vector3Int vector) => new Vector2Int(vector.x, vector.z);

        /// <summary>
        /// Returns a Tuple with Item1 to Item3 as x, y and z.
        /// </summary>
        public static Tuple<int, int, int> Deconstruct(this Vector3Int vector) => new Tuple<int, int, int>(vector.x, vector.y, vector.z);

        public static Vector3Int SetX(this Vector3Int vector, int x) => new Vector3Int(x, vector.y, vector.z);
        public static Vector3Int SetY(this Vector3Int vector, int y) => new Vector3Int(vector.x, y, vector.z);
        public static Vector3Int SetZ(this Vector3Int vector, int z) => new Vector3Int(vector.x, vector.y, z);

        // Vector3
        public static Vector3 AddX(this Vector3 vector, float x) => new Vector3(vector.x + x, vector.y, vector.z);
        public static Vector3 AddY(this Vector3 vector, float y) => new Vector3(vector.x, vector.y + y, vector.z);
        public static Vector3 AddZ(this Vector3 vector, float z) => new Vector3(vector.x, vector.y, vector.z + z);

        /// <summary>
        /// Adds the same amount to all three axes. For example, (1, 2, 3) with 0.5 gives (1.5, 2.5,
        /// 3.5).
        /// </summary>
        public static Vector3 AddXYZ(this Vector3 vector, float xyz) => vector.AddXYZ(xyz, xyz, xyz);

        public static Vector3 AddXYZ(this Vector3 vector, float x, float y, float z) => new Vector3(vector.x + x, vector.y + y, vector.z + z);

        public static Vector3Int AddXYZ(this Vector3Int vector, int x, int y, int z) => new Vector3Int(vector.x + x, vector.y + y, vector.z + z);
        /// <summary>
        /// Here x and y are the 3D axes, so AddXY changes the height. Use AddXZ to move on the
        /// ground plane.
        /// </summary>
        public static Vector3Int AddXY(this Vector3Int vector, int x, int y) => vector.AddXYZ(x, y, 0);
        public static Vector3Int AddXZ(this Vector3Int vector, int x, int z) => vector.AddXYZ(x, 0, z);
        public static Vector3Int AddYZ(this Vector3Int vector, int y, int z) => vector.AddXYZ(0, y, z);


        public static Vector3Int AddX(this Vector3Int vector, int x) => vector.AddXYZ(x, 0, 0);
        public static Vector3Int AddY(this Vector3Int vector, int y) => vector.AddXYZ(0, y, 0);
        public static Vector3Int AddZ(this Vector3Int vector, int z) => vector.AddXYZ(0, 0, z);

        public static Vector3Int SubtractXYZ(this Vector3Int vector, int x, int y, int z) => new Vector3Int(vector.x - x, vector.y - y, vector.z - z);

        /// <summary>
        /// As with AddXY, the y here is the 3D height axis, not the 2D grid y.
        /// </summary>
        public static Vector3Int SubtractXY(this Vector3Int vector, int x, int y) => vector.SubtractXYZ(x, y, 0);
        public static Vector3Int SubtractXZ(this Vector3Int vector, int x, int z) => vector.SubtractXYZ(x, 0, z);
        public static Vector3Int SubtractYZ(this Vector3Int vector, int y, int z) => vector.SubtractXYZ(0, y, z);

        public static Vector3Int SubtractX(this Vector3Int vector, int x) => vector.SubtractXYZ(x, 0, 0);
        public static Vector3Int SubtractY(this Vector3Int vector, int y) => vector.SubtractXYZ(0, y, 0);
        public static Vector3Int SubtractZ(this Vector3Int vector, int z) => vector.SubtractXYZ(0, 0, z);

        /// <summary>
        /// Casting truncates toward zero instead of flooring. For example, (-0.5, 1.9, 2.2) becomes
        /// (0, 1, 2).
        /// </summary>
        public static Vector3Int ToVector3Int(this Vector3 vector) => new Vector3Int((int)vector.x, (int)vector.y, (int)vector.z);
    }
}
