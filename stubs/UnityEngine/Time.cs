// Stands in for Unity's engine: UnityEngine.Time, a simulated clock that Engine.Frame advances
// by each frame's step.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }

        // Stand-in: seconds since start, for the engine and the other stand-ins.
        internal static float time;
        internal static float unscaledTime;

        internal static void Advance(float step)
        {
            deltaTime = step;
            unscaledDeltaTime = step;
            time += step;
            unscaledTime += step;
            timeSinceLevelLoad += step;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeSinceLevelLoad = 0f;
            time = 0f;
            unscaledTime = 0f;
        }
    }
}
