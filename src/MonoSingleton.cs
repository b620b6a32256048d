/*
 * First-wins singleton base: the first Awake stores the scene's T in Instance, and each later copy
 * destroys its own GameObject.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance;

    private void Awake()
    {
        if (Instance == null)
            Instance = FindObjectOfType<T>();
        else
            Destroy(gameObject);
    }
}
