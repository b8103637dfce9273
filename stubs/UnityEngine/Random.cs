// Stand-in for Unity's UnityEngine.Random (float Range includes both ends, int Range excludes max).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_rng = new System.Random();

        public static float value => s_rng.Next(0x1000001) / (float)0x1000000; // [0, 1], both ends included
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? s_rng.Next(minInclusive, maxExclusive) : minInclusive;
    }
}
