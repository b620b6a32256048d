// Stand-in for UnityEngine.Mathf (engine math helpers): real math, members the game calls only.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        /// <summary>
        /// The table is shuffled with a fixed seed, so PerlinNoise gives the same values on every
        /// run, but those values are not the ones Unity's own noise gives.
        /// </summary>
        private static readonly int[] Permutation = Shuffled();
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Epsilon = float.Epsilon;

        public static float Sin(float f) => (float)Math.Sin(f);

        public static float Cos(float f) => (float)Math.Cos(f);

        public static float Abs(float f) => Math.Abs(f);

        public static int Abs(int value) => Math.Abs(value);

        public static int Min(int a, int b) => a < b ? a : b;

        public static float Max(float a, float b) => a > b ? a : b;

        public static int Max(int a, int b) => a > b ? a : b;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);

        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp((value - a) / (b - a), 0f, 1f) : 0f;

        public static int FloorToInt(float f) => (int)Math.Floor(f);

        // Unity rounds halves to the even number, as Math.Round does by default.
        public static int RoundToInt(float f) => (int)Math.Round(f);

        /// <summary>
        /// Smooth 2D gradient noise, about 0 to 1; 0.5 at whole-number points.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
            float xf = x - xi, yf = y - yi;
            xi &= 255;
            yi &= 255;
            float u = Fade(xf), v = Fade(yf);
            float bottom = Lerp(Gradient(Hash(xi, yi), xf, yf), Gradient(Hash(xi + 1, yi), xf - 1f, yf), u);
            float top = Lerp(Gradient(Hash(xi, yi + 1), xf, yf - 1f), Gradient(Hash(xi + 1, yi + 1), xf - 1f, yf - 1f), u);
            return (Lerp(bottom, top, v) + 1f) * 0.5f;
        }

        private static int Hash(int x, int y) => Permutation[(Permutation[x & 255] + y) & 255];

        private static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

        private static float Gradient(int hash, float x, float y) => ((hash & 1) == 0 ? x : -x) + ((hash & 2) == 0 ? y : -y);

        private static int[] Shuffled()
        {
            var random = new System.Random(0);
            int[] table = new int[256];
            for (int i = 0; i < 256; i++)
            {
                table[i] = i;
            }

            for (int i = 255; i > 0; i--)
            {
                int j = random.Next(i + 1);
                (table[i], table[j]) = (table[j], table[i]);
            }

            return table;
        }
    }
}
