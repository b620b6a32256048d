// Stand-in for UnityEngine.AudioSource: holds its clip, settings and whether it plays (from when, on the audio clock); sounds nothing.
namespace UnityEngine
{
    public class AudioSource : AudioBehaviour
    {
        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        public bool isPlaying { get; private set; }

        /// <summary>The audio clock's time (AudioSettings.dspTime) the clip started or is scheduled to start at.</summary>
        public double startTime { get; private set; }

        public void Play()
        {
            PlayScheduled(AudioSettings.dspTime);
        }

        public void PlayScheduled(double time)
        {
            isPlaying = true;
            startTime = time;
        }
    }
}
