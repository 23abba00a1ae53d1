// Stands in for Unity's Random: a seeded generator, so a run repeats the same numbers.
namespace UnityEngine
{
    public sealed class Random
    {
        static System.Random generator = new System.Random(0);

        // Starts the sequence again from seed (EngineHost.Reset: each fresh world repeats the same numbers).
        internal static void InitState(int seed) { generator = new System.Random(seed); }

        // A number from min up to but not including max; min when max is not above it.
        public static int Range(int min, int max)
        {
            return max > min ? min + (int)(generator.NextDouble() * ((long)max - min)) : min;
        }

        // A number from 0 to 1, both included.
        public static float value { get { return (float)generator.NextDouble(); } }
    }
}
