// Stand-in for UnityEngine.RenderSettings: the scene's skybox material, held and never drawn.
namespace UnityEngine
{
    public static class RenderSettings
    {
        private static Material _skybox;

        public static Material skybox => _skybox ??= new Material();
    }
}
