// Stand-in for UnityEngine.AudioBehaviour (base of the audio components).
namespace UnityEngine
{
    public class AudioBehaviour : Behaviour
    {
    }
}
