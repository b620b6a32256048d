// Stand-in for GPU Instancer's GPUInstancerUtility: the random-range helper the game calls.
using System;

namespace GPUInstancer
{
    public static class GPUInstancerUtility
    {
        public static float Range(Random random, float min, float max)
        {
            return (float)(min + random.NextDouble() * (max - min));
        }
    }
}
