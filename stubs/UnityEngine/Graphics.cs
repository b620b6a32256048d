// Stand-in for UnityEngine.Graphics: the draw calls the game makes; they draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
        {
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, List<Matrix4x4> matrices)
        {
        }
    }
}
