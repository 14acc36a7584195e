// Stand-in for UnityEngine.Random: seedable random numbers (int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Random = new System.Random();

        /// <summary>
        /// Seeds feed System.Random, so a given seed yields other numbers than Unity gives for it.
        /// </summary>
        public static void InitState(int seed) => s_Random = new System.Random(seed);

        public static float value => (float)(s_Random.Next(0, 0x1000001) / (double)0x1000000);

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive > maxExclusive) return maxExclusive + 1 + s_Random.Next(minInclusive - maxExclusive);
            return s_Random.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), angle = value * 2f * Mathf.PI, r = (float)Math.Sqrt(1f - z * z);
                return new Vector3((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r, z);
            }
        }

    }
}
