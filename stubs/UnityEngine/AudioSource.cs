// Stand-in for UnityEngine.AudioSource: holds its clip and settings; plays nothing.
namespace UnityEngine
{
    public class AudioSource : AudioBehaviour
    {
        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        public void Play()
        {
        }

        public void PlayScheduled(double time)
        {
        }
    }
}
