using UnityEngine;

/// <summary>
/// Marks a generated chunk in the scene, placed at the chunk's world position; nothing is drawn.
/// </summary>
public class ChunkRenderer : MonoBehaviour
{
}
