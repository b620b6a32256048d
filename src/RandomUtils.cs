using System;
using System.Collections.Generic;
using System.Linq;

public static class RandomUtils
{
    /// <summary>
    /// Get a random key from a Dictionary based on provided Dictionary values
    /// </summary>
    public static T GetRandomFromDictionaryWithWeight<T>(this Dictionary<T, int> possibleResults, Random randomInstance)
    {
        // Deal with simple cases methodically
        if (possibleResults.Count == 0)
        {
            return default(T);
        }

        // Sum the total amount (you could cache this)
        int offset = 0;
        (T, int)[] lut = possibleResults.OrderBy(entry => entry.Value).Select(entry => (entry.Key, offset += entry.Value)).ToArray();

        // Get a random that's in the domain of the weightings
        if (offset == 0)
        { 
            return default(T); 
        }
        
        // Draws from 1 up to the weight total, inclusive. With a total of 4, a draw of 1 picks a
        // and a draw from 2 to 4 picks b.
        int randomNumber = randomInstance.Next(possibleResults.Values.Sum()) + 1;

        // Find the right place in the lookup table
        (T, int) firstOrDefault = lut.FirstOrDefault(entry => randomNumber <= entry.Item2);
        // A null key is returned as default too.
        if (firstOrDefault.Item1 == null)
        {
            return default(T);
        }

        return firstOrDefault.Item1;
    }
}
