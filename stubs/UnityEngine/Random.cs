// Stands in for Unity's UnityEngine.Random: int ranges exclude max, float ranges include it.
// A reset world (Engine.Reset, the tests) starts again from one fixed seed, so a test's draws repeat.
namespace UnityEngine
{
    public static class Random
    {
        static readonly object gate = new object();
        static System.Random rng = new System.Random();

        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (gate) return rng.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            double t;
            lock (gate) t = rng.NextDouble();
            return (float)(min + (max - min) * t);
        }

        internal static void Reset()
        {
            lock (gate) rng = new System.Random(1);
        }
    }
}
