// Stand-in for UnityEngine.HideFlags (editor visibility flags): held by Object, no behaviour.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0
    }
}
