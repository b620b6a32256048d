// Stand-in for UnityEngine.LayerMask (engine value type): a bit per layer, members the game calls only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers; any other name gets the next free user layer (8 to 31) when first asked.
        private static readonly List<string> Names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        private int _mask;

        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { _mask = mask };

        public static int NameToLayer(string layerName)
        {
            int mask = GetMask(layerName);
            return mask == 0 ? -1 : (int)Math.Log(mask, 2);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = Names.IndexOf(name);
                if (layer < 0 && Names.Count < 32)
                {
                    layer = Names.Count;
                    Names.Add(name);
                }

                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }

            return mask;
        }
    }
}
