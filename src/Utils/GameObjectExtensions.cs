/*
 * Adds a component to the object while it is inactive, so onInit runs before Awake and OnEnable,
 * then restores the object's earlier active state.
 */
using System;
using UnityEngine;

namespace Utils
{
    public static class GameObjectExtensions
    {
        public static T AddComponentWithInit<T>(this GameObject obj, Action<T> onInit) where T : Component
        {
            bool active = obj.activeSelf;
            obj.SetActive(false);
            T t = obj.AddComponent<T>();
            onInit?.Invoke(t);
            obj.SetActive(active);
            return t;
        }
    }
}
