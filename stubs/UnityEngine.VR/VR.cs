// Stand-in for UnityEngine.VR.VRSettings and InputTracking (Unity engine): no headset here; the
// render scale and the recentre requests are kept.
namespace UnityEngine.VR
{
    public static class VRSettings
    {
        public static float renderScale { internal get; set; } = 1f;
    }

    public static class InputTracking
    {
        // How often the tracking origin was reset to the current head pose.
        internal static int recenterCount;

        public static void Recenter()
        {
            recenterCount++;
        }
    }
}
