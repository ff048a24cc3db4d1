// Engine stand-in: UnityEngine.Random, written from its callers in src.
namespace UnityEngine
{
    /// <summary>
    /// Unity's static random generator. It starts from a fixed seed so that runs repeat;
    /// InitState reseeds it.
    /// </summary>
    public static class Random
    {
        private const int DefaultSeed = 0;

        private static System.Random generator = new System.Random(DefaultSeed);

        /// <summary>Restarts the sequence from seed.</summary>
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>A float in 0..1, both ends included.</summary>
        public static float value
        {
            get { return (float)(generator.Next() / (double)(int.MaxValue - 1)); }
        }

        /// <summary>A float in min..max, both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>
        /// An int from min up to but not including max; min when they are equal. With min above
        /// max the result lies in max + 1 .. min.
        /// </summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return min + (int)(generator.NextDouble() * ((long)max - min));
            }
            if (min > max)
            {
                return max + 1 + (int)(generator.NextDouble() * ((long)min - max));
            }
            return min;
        }

        /// <summary>A random point inside (or on) the sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = new Vector3(
                        (float)(generator.NextDouble() * 2.0 - 1.0),
                        (float)(generator.NextDouble() * 2.0 - 1.0),
                        (float)(generator.NextDouble() * 2.0 - 1.0));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}
