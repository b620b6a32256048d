// Stand-in for UnityEngine.InputSystem.Controls.Vector2Control: reads the value its device was given.
namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control
    {
        private Vector2 _value;

        public Vector2 ReadValue()
        {
            return _value;
        }

        internal void Set(Vector2 value)
        {
            _value = value;
        }
    }
}
