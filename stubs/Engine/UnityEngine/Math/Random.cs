// Stand-in for Unity's UnityEngine.Random (engine not available here).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static float value
        {
            get
            {
                return (float)(generator.Next(0, 16777217) / 16777216.0);
            }
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            if (minInclusive < maxExclusive)
            {
                return generator.Next(minInclusive, maxExclusive);
            }
            return generator.Next(maxExclusive + 1, minInclusive + 1);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }
    }
}
