// Stand-in for UnityEngine.Renderer: holds its materials and settings; draws nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];

        public bool enabled { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; }

        public Material[] sharedMaterials => (Material[])_materials.Clone();

        public Material[] materials
        {
            get => (Material[])_materials.Clone();
            set => _materials = (Material[])value.Clone();
        }

        // A renderer with no material gets a blank one, as the prefab would have given it.
        public Material material
        {
            get
            {
                if (_materials.Length == 0)
                {
                    _materials = new[] { new Material() };
                }
                return _materials[0];
            }
        }
    }
}
