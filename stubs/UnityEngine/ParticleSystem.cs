// Stand-in for UnityEngine.ParticleSystem: emits nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }
}
