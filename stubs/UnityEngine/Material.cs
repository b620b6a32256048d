// Stand-in for UnityEngine.Material: holds its shader and colours; shades nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// This stub only stores the shader and the colours it is given; Unity passes them to the
    /// shader when it renders.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Shader shader { get; set; }

        public Color color
        {
            get => _colors.TryGetValue("_Color", out var value) ? value : Color.white;
            set => _colors["_Color"] = value;
        }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }
    }
}
