// Stand-in for GPU Instancer's GPUInstancerPrefabManager: holds the instances it is given; renders nothing.
using System.Collections.Generic;
using UnityEngine;

namespace GPUInstancer
{
    public class GPUInstancerPrefabManager : MonoBehaviour
    {
        private readonly List<GPUInstancerPrefab> _instances = new List<GPUInstancerPrefab>();

        public void AddPrefabInstance(GPUInstancerPrefab prefabInstance, bool automaticallyIncreaseBufferSize)
        {
            _instances.Add(prefabInstance);
        }

        public void RemovePrefabInstance(GPUInstancerPrefab prefabInstance, bool setRenderersEnabled)
        {
            _instances.Remove(prefabInstance);
        }
    }
}
