// Stand-in for UnityEngine.Random: seeded pseudo-random numbers (seeded from the clock at each launch, as the engine does; InitState reseeds).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(Environment.TickCount);

        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float value => (float)rng.NextDouble();
        // Float version includes both ends, int version excludes max, as in Unity.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * (float)(rng.Next(0, 0x1000001) / (double)0x1000000);
        public static int Range(int minInclusive, int maxExclusive) => minInclusive < maxExclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive > maxExclusive ? maxExclusive + 1 + rng.Next(0, minInclusive - maxExclusive) : minInclusive;
    }
}
