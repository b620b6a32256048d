// Stand-in for UnityEngine.HideInInspector (inspector attribute): no behaviour.
using System;

namespace UnityEngine
{
    public class HideInInspector : Attribute
    {
    }
}
