// Stand-in for GPU Instancer's GPUInstancerPrefab: marks a prefab instance drawn through a prefab manager; nothing is drawn here.
using UnityEngine;

namespace GPUInstancer
{
    public class GPUInstancerPrefab : MonoBehaviour
    {
    }
}
