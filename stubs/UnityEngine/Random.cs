// Stands in for Unity's UnityEngine.Random: int ranges exclude max, float ranges include it.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (rng) return rng.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            double t;
            lock (rng) t = rng.NextDouble();
            return (float)(min + (max - min) * t);
        }
    }
}
