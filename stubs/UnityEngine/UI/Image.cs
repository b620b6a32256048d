// Stand-in for UnityEngine.UI.Image: holds its sprites; renders nothing.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] private Sprite _sprite;
        private Sprite _overrideSprite;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }

        // Shown instead of sprite while set.
        public Sprite overrideSprite
        {
            get => _overrideSprite != null ? _overrideSprite : _sprite;
            set => _overrideSprite = value;
        }

        public float alphaHitTestMinimumThreshold { get; set; }
    }
}
