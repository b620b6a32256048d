// Stand-in for UnityEngine.InputSystem.InputAction: pressed, held, released and given values by the host (Raise, Press,
// Release, SetValue).
namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private int _pressedFrame = int.MinValue;
        private int _releasedFrame = int.MinValue;
        private object _value;

        public bool IsPressed()
        {
            return Time.frameCount >= _pressedFrame && Time.frameCount < _releasedFrame;
        }

        public bool WasPressedThisFrame()
        {
            return Time.frameCount == _pressedFrame;
        }

        public bool WasReleasedThisFrame()
        {
            return Time.frameCount == _releasedFrame;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return _value is TValue value ? value : default;
        }

        // Stand-in only: pressed in the next frame, released in the frame after it.
        public void Raise()
        {
            _pressedFrame = Time.frameCount + 1;
            _releasedFrame = Time.frameCount + 2;
        }

        // Stand-in only: pressed in the next frame and held until Release.
        public void Press()
        {
            _pressedFrame = Time.frameCount + 1;
            _releasedFrame = int.MaxValue;
        }

        // Stand-in only: a held action is released in the next frame.
        public void Release()
        {
            if (_releasedFrame == int.MaxValue)
                _releasedFrame = Time.frameCount + 1;
        }

        // Stand-in only: what ReadValue returns from now on.
        public void SetValue(object value)
        {
            _value = value;
        }
    }
}
