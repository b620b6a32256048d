// Stand-in for UnityEngine.UI.Scrollbar: holds its 0..1 value.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [SerializeField] private float _value;

        public float value
        {
            get => _value;
            set => _value = Mathf.Clamp(value, 0f, 1f);
        }
    }
}
