// Stand-in for GPU Instancer's GPUInstancerPrefabRuntimeHandler: a marker component added at run time; it does nothing here.
using UnityEngine;

namespace GPUInstancer
{
    public class GPUInstancerPrefabRuntimeHandler : MonoBehaviour
    {
    }
}
