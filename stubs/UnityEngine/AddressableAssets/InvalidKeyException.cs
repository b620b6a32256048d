// Stand-in for UnityEngine.AddressableAssets.InvalidKeyException: a load asked for a key no asset file has.
using System;

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key) : base("No asset file has the key " + key)
        {
            Key = key;
        }

        public object Key { get; }
    }
}
