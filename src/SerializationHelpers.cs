/*
 * Converts a dictionary to a list of key/value tuples and back again.
 */
using System.Collections.Generic;
using System.Linq;

public static class SerializationHelpers
{
    public static List<(TKey, TValue)> ConvertToList<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
    {
        return dictionary.Select(kvp => (kvp.Key, kvp.Value)).ToList();
    }

    public static Dictionary<TKey, TValue> ConvertToDictionary<TKey, TValue>(this List<(TKey, TValue)> tupleList)
    {
        var dictionary = new Dictionary<TKey, TValue>();
        foreach (var tuple in tupleList)
        {
            var key = tuple.Item1;
            var value = tuple.Item2;

            // Assigning through the indexer means a repeated key keeps its last value instead of
            // throwing as Add would.
            dictionary[key] = value;
        }

        return dictionary;
    }
}
