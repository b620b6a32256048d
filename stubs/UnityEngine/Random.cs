// Stand-in for UnityEngine.Random (engine random numbers): a seeded System.Random, members the game calls only.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        /// <summary>
        /// Seeds the generator, so that a run can be repeated.
        /// </summary>
        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        /// <summary>
        /// A number from min up to but not including max; min when they are equal, swapped when max is smaller.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive <= maxExclusive
                ? _random.Next(minInclusive, maxExclusive)
                : _random.Next(maxExclusive, minInclusive);
    }
}
