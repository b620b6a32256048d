// Stand-in for TMPro.TMP_FontAsset: a font asset with nothing to rasterise.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public static TMP_FontAsset CreateFontAsset(Font font)
        {
            return CreateInstance<TMP_FontAsset>();
        }
    }
}
