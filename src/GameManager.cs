using UnityEngine;

/// <summary>
/// Marks the level's world generator object (tagged WorldGenerator).
/// </summary>
public class GameManager : MonoBehaviour
{
}
