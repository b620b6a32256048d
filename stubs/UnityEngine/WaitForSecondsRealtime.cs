// Stand-in for UnityEngine.WaitForSecondsRealtime: a coroutine waits that much unscaled time from its first check.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _seconds;
        private float _until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            _seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (_until < 0f)
                    _until = Time.realtimeSinceStartup + _seconds;
                if (Time.realtimeSinceStartup < _until)
                    return true;
                _until = -1f;
                return false;
            }
        }
    }
}
