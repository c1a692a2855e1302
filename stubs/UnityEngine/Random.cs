// Stand-in for the Unity engine: Random, the global pseudo-random generator.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_rng = new System.Random();

        public static void InitState(int seed) { s_rng = new System.Random(seed); }

        // 0..1, both ends inclusive (24-bit resolution).
        public static float value => s_rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        // Max exclusive; returns min when min >= max.
        public static int Range(int minInclusive, int maxExclusive)
            => minInclusive >= maxExclusive ? minInclusive : s_rng.Next(minInclusive, maxExclusive);

        // Both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive)
            => minInclusive + (maxInclusive - minInclusive) * value;
    }
}
