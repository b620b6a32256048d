// Stand-in for UnityEngine.AudioClip (sound asset): a silent clip of no length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples => 0;

        public int frequency => 44100;
    }
}
