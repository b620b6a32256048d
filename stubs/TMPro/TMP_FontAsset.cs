// Stand-in for TMPro.TMP_FontAsset: a font asset named after its font, with nothing to rasterise.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public static TMP_FontAsset CreateFontAsset(Font font)
        {
            var asset = CreateInstance<TMP_FontAsset>();
            asset.name = font.name;
            return asset;
        }
    }
}
