// Stand-in for Unity.Mathematics.float2 (math package value type): two floats, members the game calls only.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float2
    {
        public float x;
        public float y;

        public float2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
