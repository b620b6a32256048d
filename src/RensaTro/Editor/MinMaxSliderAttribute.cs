/*
 * Unity property attribute that stores a min and max bound exactly as given, with no ordering
 * check.
 */
using UnityEngine;

namespace RensaTro.Editor
{
    public class MinMaxSliderAttribute : PropertyAttribute
    {
        public float min;
        public float max;

        public MinMaxSliderAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
