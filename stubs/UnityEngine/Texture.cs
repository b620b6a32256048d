// Stand-in for UnityEngine.Texture (base of the texture assets): holds its size.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }
}
