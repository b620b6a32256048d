/*
 * Depth-first searches below a GameObject that match by tag or name and skip the object itself.
 * Each child is tested before its own children, and the first match ends the search.
 */
using UnityEngine;

namespace Utils
{
    public static class TagHelper
    {
        public static T FindComponentInChildWithTag<T>(this GameObject parent, string tag) where T : Component
        {
            foreach (Transform t in parent.transform)
            {
                // A matching child ends the search even when it lacks T, returning null instead of
                // looking further.
                if (t.tag == tag)
                {
                    return t.GetComponent<T>();
                }

                T foundT = FindComponentInChildWithTag<T>(t.gameObject, tag);
                // Unity's bool conversion treats destroyed objects as null, so only a live result
                // stops the loop.
                if (foundT)
                {
                    return foundT;
                }
            }
            
            // No match at any depth returns null.
            return default;
        }
        
        public static T FindComponentInChildWithName<T>(this GameObject parent, string name) where T : Component
        {
            foreach (Transform t in parent.transform)
            {
                if (t.name == name)
                {
                    return t.GetComponent<T>();
                }

                T foundT = FindComponentInChildWithName<T>(t.gameObject, name);
                if (foundT)
                {
                    return foundT;
                }
            }
            
            return default;
        }

        public static Transform FindTransformInChildWithName(this GameObject parent, string name)
        {
            foreach (Transform t in parent.transform)
            {
                if (t.name == name)
                {
                    return t;
                }

                Transform foundT = FindTransformInChildWithName(t.gameObject, name);
                if (foundT)
                {
                    return foundT;
                }
            }
            
            return null;
        }
    }
}
