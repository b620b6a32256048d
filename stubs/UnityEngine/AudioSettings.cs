// Stand-in for UnityEngine.AudioSettings: the audio clock runs with the engine's real-time clock.
namespace UnityEngine
{
    public static class AudioSettings
    {
        public static double dspTime => Time.realtimeSinceStartup;
    }
}
