// Stand-in for UnityEngine.WWW: reads a file:// URL at once; there is no network, so other URLs give nothing.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private readonly byte[] _bytes;

        public WWW(string url)
        {
            var uri = new Uri(url);
            _bytes = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : new byte[0];
        }

        public override bool keepWaiting => false;

        public string text => Encoding.UTF8.GetString(_bytes);

        public Texture2D texture
        {
            get
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(_bytes);
                return texture;
            }
        }
    }
}
