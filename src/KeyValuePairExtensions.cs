using System.Collections.Generic;

/// <summary>
/// Deconstructs a dictionary entry into key and value; the .NET Framework profile lacks it.
/// </summary>
public static class KeyValuePairExtensions
{
    public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
    {
        key = pair.Key;
        value = pair.Value;
    }
}
