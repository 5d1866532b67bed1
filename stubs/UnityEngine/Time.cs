// Stand-in for UnityEngine.Time (Unity engine): the time follows the frames that Player runs.
namespace UnityEngine
{
    public static class Time
    {
        // Frame counter, incremented at the start of each Player.Frame.
        internal static int frame;
        internal static double elapsed;

        public static float time { get { return (float)elapsed; } }

        public static float deltaTime { get; internal set; }
    }
}
