// Stand-in for UnityEngine.AudioClip (sound asset): a blank clip, a minute of silence.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples => 60 * frequency;

        public int frequency => 44100;
    }
}
