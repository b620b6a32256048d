// Stand-in for GPU Instancer's GPUInstancerAPI: static calls forwarded to the given manager.
namespace GPUInstancer
{
    public static class GPUInstancerAPI
    {
        public static void AddPrefabInstance(GPUInstancerPrefabManager manager, GPUInstancerPrefab prefabInstance,
            bool automaticallyIncreaseBufferSize)
        {
            manager.AddPrefabInstance(prefabInstance, automaticallyIncreaseBufferSize);
        }
    }
}
