using System;
using System.Runtime.Serialization;
using RensaTro.Items;

namespace ModCore
{
    /// <summary>
    /// An item a mod adds; FIModManager finds a mod's items by this type.
    /// </summary>
    [Serializable]
    public class ModResourceDefinition : ResourceDefinition
    {
        protected ModResourceDefinition(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
