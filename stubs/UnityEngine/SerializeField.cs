// Stand-in for UnityEngine.SerializeField (attribute): marks a private field the engine serializes.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
