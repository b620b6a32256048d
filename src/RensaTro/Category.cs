/*
 * Three categories, plus a static SaveData field that persists across scene loads.
 */
using RensaTro.SaveSystem;
using UnityEngine;

namespace RensaTro
{
    public enum Category
    {
        Roads,
        Buildings,
        Decor
    }

    public static class LoadHelper
    {
        public static SaveData lastSaveData;
    }
}
