// Stand-in for UnityEngine.Animator: keeps its speed and parameters; animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
        }

        public void SetTrigger(string name)
        {
            _parameters[name] = true;
        }

        /// <summary>
        /// This gives a different number from Unity's hash for the same name.
        /// </summary>
        public static int StringToHash(string name)
        {
            var hash = 0;
            foreach (var c in name)
            {
                hash = unchecked(hash * 31 + c);
            }
            return hash;
        }
    }
}
