// Stand-in for Unity's Random (UnityEngine): written from Unity's documented behaviour.
namespace UnityEngine
{
    // One shared generator (a System.Random) that InitState/seed re-seed.
    public static class Random
    {
        static System.Random rng = new System.Random();
        static int currentSeed;

        public static void InitState(int seed)
        {
            currentSeed = seed;
            // System.Random uses a different algorithm from Unity's own generator, so the same
            // seed gives a different sequence of numbers here than in Unity, and seeded results
            // will not match a Unity run.
            rng = new System.Random(seed);
        }
        public static int seed
        {
            get { return currentSeed; }
            set { InitState(value); }
        }

        // A float in [0, 1].
        public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }
        // max is excluded unless it equals min; with min > max the range is (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return (int)(minInclusive + (long)(rng.NextDouble() * ((long)maxExclusive - minInclusive)));
            return (int)(minInclusive - (long)(rng.NextDouble() * ((long)minInclusive - maxExclusive)));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                while (p.sqrMagnitude > 1f);
                return p;
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 p;
                do p = insideUnitSphere;
                while (p.sqrMagnitude < 1E-4f);
                return p.normalized;
            }
        }
        public static Vector2 insideUnitCircle
        {
            get
            {
                Vector2 p;
                do p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                while (p.sqrMagnitude > 1f);
                return p;
            }
        }
        public static Quaternion rotation
        {
            get
            {
                // Uniformly distributed unit quaternion (Shoemake's method).
                float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
                float s1 = Mathf.Sqrt(1f - u1), s2 = Mathf.Sqrt(u1);
                return new Quaternion(s1 * Mathf.Sin(u2), s1 * Mathf.Cos(u2), s2 * Mathf.Sin(u3), s2 * Mathf.Cos(u3));
            }
        }
    }
}
