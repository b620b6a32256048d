// Stand-in for UnityEngine.InputSystem.InputAction: pressed and given values by the host (Raise, SetValue).
namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private int _pressedFrame = int.MinValue;
        private object _value;

        public bool IsPressed()
        {
            return Time.frameCount == _pressedFrame;
        }

        public bool WasPressedThisFrame()
        {
            return Time.frameCount == _pressedFrame;
        }

        public bool WasReleasedThisFrame()
        {
            return Time.frameCount == _pressedFrame + 1;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return _value is TValue value ? value : default;
        }

        // Stand-in only: pressed in the next frame, released in the frame after it.
        public void Raise()
        {
            _pressedFrame = Time.frameCount + 1;
        }

        // Stand-in only: what ReadValue returns from now on.
        public void SetValue(object value)
        {
            _value = value;
        }
    }
}
