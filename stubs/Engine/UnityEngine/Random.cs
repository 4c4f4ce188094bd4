// Stand-in for Unity's UnityEngine.Random (engine not available here).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive <= maxExclusive)
            {
                return generator.Next(minInclusive, maxExclusive);
            }
            return generator.Next(maxExclusive + 1, minInclusive + 1);
        }
    }
}
