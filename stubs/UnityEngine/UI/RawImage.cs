// Stand-in for UnityEngine.UI.RawImage: holds its texture; renders nothing.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        [SerializeField] private Texture _texture;

        public Texture texture
        {
            get => _texture;
            set => _texture = value;
        }
    }
}
