/*
 * Awake keeps a single instance: the first sets the static Instance through FindObjectOfType, and
 * any later one destroys its own GameObject.
 */
using UnityEngine;

public abstract class NetworkSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = FindObjectOfType<T>();
            return;
        }
        Destroy(gameObject);
    }
}
