// Stand-in for the Unity engine: Random, the global pseudo-random generator.
using System;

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

        // Uniform point inside the unit disc.
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = (float)(s_rng.NextDouble() * 2.0 * Math.PI);
                float radius = MathF.Sqrt(value);
                return new Vector2(MathF.Cos(angle) * radius, MathF.Sin(angle) * radius);
            }
        }
    }
}
